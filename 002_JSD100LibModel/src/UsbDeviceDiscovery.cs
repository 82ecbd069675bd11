using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using JSD100Lib.Properties;
using JSD100Lib.WinUsb_API;

namespace JSD100Lib.Model
{
    /// <summary>
    /// Finds units on USB and keeps the list it is given in step with them: it looks every
    /// PollInterval ms, so units plugged in later appear and unplugged ones go. The list is only
    /// changed through the synchronization context of the thread that made the discoverer, since
    /// views bind to it.
    /// </summary>
    public class UsbDeviceDiscovery
    {
        private const int PollInterval = 2000;

        private readonly ObservableCollection<UsbDevice> _devices;
        private readonly SynchronizationContext _syncContext;
        private readonly bool _dataSourceList;
        private readonly Timer _timer;
        private Guid _interfaceGuid = new Guid(Resources.WinUsbGUID);

        /// <summary>
        /// Looks for units once before returning, so a failing USB stack throws here. New devices
        /// take JSDDataSource's USB settings only when the list is JSDDataSource's own; a list of
        /// another program (the IP tool's) keeps the device defaults.
        /// </summary>
        public UsbDeviceDiscovery(ObservableCollection<UsbDevice> devices)
        {
            _devices = devices;
            _syncContext = SynchronizationContext.Current ?? new SynchronizationContext();
            _dataSourceList = devices == JSDDataSource.Instance.UsbDeviceList;
            refreshUsbDeviceList();
            _timer = new Timer(state => refreshUsbDeviceList(), null, PollInterval, PollInterval);
        }

        public void refreshUsbDeviceList()
        {
            List<string> paths = DevicePaths();
            _syncContext.Post(state => Update(paths), null);
        }

        public void Destroy()
        {
            _timer.Dispose();
        }

        private void Update(List<string> paths)
        {
            foreach (UsbDevice gone in _devices.Where(device => !paths.Contains(device.DevicePath)).ToList())
            {
                gone.Disconnect();
                _devices.Remove(gone);
            }
            foreach (string path in paths.Where(path => !_devices.Any(device => device.DevicePath == path)))
            {
                UsbDevice device = new UsbDevice(path);
                device.Port = 1;
                while (_devices.Any(other => other.Port == device.Port))
                    device.Port++;
                if (_dataSourceList)
                {
                    device.ReadTimeout = JSDDataSource.Instance.UsbDeviceReadTimeout;
                    device.WriteTimeout = JSDDataSource.Instance.UsbDeviceWriteTimeout;
                    device.RetryCount = JSDDataSource.Instance.UsbDeviceRetry;
                    device.StatusPollInterval = JSDDataSource.Instance.UsbStatusPollInterval;
                    device.LevelPollInterval = JSDDataSource.Instance.UsbLevelPollInterval;
                }
                _devices.Add(device);
            }
        }

        /// <summary>
        /// The device paths of the present interfaces with the units' WinUSB interface GUID.
        /// </summary>
        private List<string> DevicePaths()
        {
            List<string> paths = new List<string>();
            IntPtr deviceInfoSet = WinUsbApi.SetupDiGetClassDevs(ref _interfaceGuid, IntPtr.Zero, IntPtr.Zero,
                WinUsbApi.DIGCF_PRESENT | WinUsbApi.DIGCF_DEVICEINTERFACE);
            if (deviceInfoSet == WinUsbApi.INVALID_HANDLE_VALUE)
                return paths;
            try
            {
                WinUsbApi.SP_DEVICE_INTERFACE_DATA interfaceData = new WinUsbApi.SP_DEVICE_INTERFACE_DATA();
                interfaceData.cbSize = Marshal.SizeOf(interfaceData);
                for (int index = 0; WinUsbApi.SetupDiEnumDeviceInterfaces(deviceInfoSet, IntPtr.Zero, ref _interfaceGuid, index, ref interfaceData); index++)
                {
                    int size;
                    WinUsbApi.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, IntPtr.Zero, 0, out size, IntPtr.Zero);
                    IntPtr detail = Marshal.AllocHGlobal(size);
                    try
                    {
                        // cbSize is the size of the fixed part: a DWORD and one character, padded
                        // to 8 bytes on 64-bit Windows.
                        Marshal.WriteInt32(detail, IntPtr.Size == 8 ? 8 : 6);
                        if (WinUsbApi.SetupDiGetDeviceInterfaceDetail(deviceInfoSet, ref interfaceData, detail, size, out size, IntPtr.Zero))
                            paths.Add(Marshal.PtrToStringUni(detail + 4));
                    }
                    finally
                    {
                        Marshal.FreeHGlobal(detail);
                    }
                }
            }
            finally
            {
                WinUsbApi.SetupDiDestroyDeviceInfoList(deviceInfoSet);
            }
            return paths;
        }
    }
}
