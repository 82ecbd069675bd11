using System;
using System.Collections.ObjectModel;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Finds units on the network and adds them to the list it is given.
    /// </summary>
    public class NetDeviceDiscovery
    {
        public NetDeviceDiscovery(ObservableCollection<NetDevice> devices)
        {
        }

        public void AutoDetectNetDevices(bool clear)
        {
            throw new NotImplementedException();
        }

        public void Destroy()
        {
            throw new NotImplementedException();
        }
    }
}
