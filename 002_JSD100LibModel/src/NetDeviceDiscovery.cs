using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Linq;
using System.Threading;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Finds units on the network and adds them to the list it is given. It probes the
    /// "host:port" entries of the appSettings key NetDeviceAddresses (separated by ';'); a unit
    /// that answers jsd100.sys.serialnumber is a NetDevice. The list is only changed through the
    /// synchronization context of the thread that made the discoverer, since views bind to it.
    /// </summary>
    public class NetDeviceDiscovery
    {
        private readonly ObservableCollection<NetDevice> _devices;
        private readonly SynchronizationContext _syncContext;
        private Thread _thread;
        private volatile bool _destroyed;

        public NetDeviceDiscovery(ObservableCollection<NetDevice> devices)
        {
            _devices = devices;
            _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
        }

        /// <summary>
        /// Probes on a background thread and returns at once; a call while a probe runs does
        /// nothing. With clear, devices in the list that did not answer and are not connected
        /// are taken out, so the list shows the units that answer now; without it, devices are
        /// only added.
        /// </summary>
        public void AutoDetectNetDevices(bool clear)
        {
            if (_destroyed || (_thread != null && _thread.IsAlive))
                return;
            _thread = new Thread(() => Detect(clear));
            _thread.Name = "NetDeviceDiscovery";
            _thread.IsBackground = true;
            _thread.Start();
        }

        /// <summary>
        /// A probe under way ends after the address it is on and changes nothing.
        /// </summary>
        public void Destroy()
        {
            _destroyed = true;
        }

        private void Detect(bool clear)
        {
            List<NetDevice> found = new List<NetDevice>();
            string addresses = ConfigurationManager.AppSettings["NetDeviceAddresses"] ?? "";
            foreach (string entry in addresses.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = entry.LastIndexOf(':');
                int port;
                if (_destroyed || colon < 0 || !int.TryParse(entry.Substring(colon + 1), out port))
                    continue;
                NetDevice device = new NetDevice(entry.Substring(0, colon).Trim(), port);
                device.ReadTimeout = JSDDataSource.Instance.NetDeviceReadTimeout;
                device.WriteTimeout = JSDDataSource.Instance.NetDeviceWriteTimeout;
                device.RetryCount = JSDDataSource.Instance.NetDeviceRetry;
                device.StatusPollInterval = JSDDataSource.Instance.NetStatusPollInterval;
                device.LevelPollInterval = JSDDataSource.Instance.NetLevelPollInterval;
                if (Answers(device))
                    found.Add(device);
            }
            if (!_destroyed)
                _syncContext.Post(state => Update(found, clear), null);
        }

        private static bool Answers(NetDevice device)
        {
            try
            {
                string reply = "";
                device.Connect();
                device.Send("jsd100.sys.serialnumber\r");
                device.Read(ref reply);
                return reply.Length > 0;
            }
            catch (JSDIOException)
            {
                return false;
            }
            finally
            {
                device.Disconnect();
            }
        }

        private void Update(List<NetDevice> found, bool clear)
        {
            Func<NetDevice, NetDevice, bool> same = (a, b) => a.Address == b.Address && a.Port == b.Port;
            if (clear)
            {
                foreach (NetDevice silent in _devices.Where(device => !device.Connected && !found.Any(unit => same(unit, device))).ToList())
                    _devices.Remove(silent);
            }
            foreach (NetDevice unit in found.Where(unit => !_devices.Any(device => same(unit, device))))
                _devices.Add(unit);
        }
    }
}
