using System;
using System.Collections.ObjectModel;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Finds units on USB and keeps the list it is given in step with them.
    /// </summary>
    public class UsbDeviceDiscovery
    {
        public UsbDeviceDiscovery(ObservableCollection<UsbDevice> devices)
        {
        }

        public void refreshUsbDeviceList()
        {
            throw new NotImplementedException();
        }

        public void Destroy()
        {
            throw new NotImplementedException();
        }
    }
}
