/*
 * Lets a user pick a connected USB device, read its network settings, host name and serial number,
 * and write new values back, plus run several factory checks. Every exchange with a device is a
 * text command built as a name, optional tab-separated arguments and a closing carriage return,
 * sent with Send and answered by one Read. The dependency properties hold the values that the
 * handlers send and that UpdateUI fills in. The selection handler connects the chosen device, and
 * every button handler acts on usbDeviceList.SelectedItem. Saving to non-volatile storage uses a
 * longer read timeout than ordinary queries.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using JSD100Lib;
using JSD100Lib.Model;
using System.ComponentModel;

namespace JSD100SetIP
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window
    {
        /// <summary>
        /// Wrapper over IPAddressProperty. SetUnitIP splits this dotted string on its dots, and
        /// UpdateUI fills it from the device reply.
        /// </summary>
        public string IPAddress
        {
            get { return (string)GetValue(IPAddressProperty); }
            set { SetValue(IPAddressProperty, value); }
        }
        public static readonly DependencyProperty IPAddressProperty = DependencyProperty.Register("IPAddress", typeof(string), typeof(Window1), new UIPropertyMetadata("192.168.1.200"));
        /// <summary>
        /// Sent by SetDefaultIP, and also the starting value of _AutoIP, whose last octet is later
        /// replaced.
        /// </summary>
        const string csDefaultIP = "192.168.1.169";

        public string SubMask
        {
            get { return (string)GetValue(SubMaskProperty); }
            set { SetValue(SubMaskProperty, value); }
        }
        public static readonly DependencyProperty SubMaskProperty = DependencyProperty.Register("SubMask", typeof(string), typeof(Window1), new UIPropertyMetadata("255.255.255.0"));
        const string csDefaultSubMask = "255.255.255.0";

        public string Gateway
        {
            get { return (string)GetValue(GatewayProperty); }
            set { SetValue(GatewayProperty, value); }
        }
        public static readonly DependencyProperty GatewayProperty = DependencyProperty.Register("Gateway", typeof(string), typeof(Window1), new UIPropertyMetadata("192.168.1.1"));
        const string csDefaultGateway = "192.168.1.1";

        public string HostName
        {
            get { return (string)GetValue(HostNameProperty); }
            set { SetValue(HostNameProperty, value); }
        }
        /// <summary>
        /// Holds the name sent with jsd100.sys.netname. SetName upper-cases it before it is sent.
        /// </summary>
        public static readonly DependencyProperty HostNameProperty = DependencyProperty.Register("HostName", typeof(string), typeof(Window1), new UIPropertyMetadata("Hostname"));

        public string UnitSerialNumber
        {
            get { return (string)GetValue(UnitSerialNumberProperty); }
            set { SetValue(UnitSerialNumberProperty, value); }
        }
        /// <summary>
        /// Holds the serial number as shown, padded to six characters after a read.
        /// </summary>
        public static readonly DependencyProperty UnitSerialNumberProperty = DependencyProperty.Register("UnitSerialNumber", typeof(string), typeof(Window1), new UIPropertyMetadata("00000"));

        /// <summary>
        /// SetAesUpdateRate keeps the device's current timeout here while it waits for the save,
        /// then puts it back.
        /// </summary>
        private int _UsbReadTimeout = 1000;
        const int cUsbReadtimeout = 1000;
        /// <summary>
        /// Longer read timeout used for commands that write to storage: save_settings,
        /// save_settings_sd and CopyPicCodeToRestoreFlash.
        /// </summary>
        const int cUsbReadTimeoutCopyPic = 15000;
        const int cUsbReadTimeoutCopySd = 10000;
        /// <summary>
        /// Address with its last octet taken from the serial number. UpdateUI and SetSerial rebuild
        /// it, and SetSerialIP sends it.
        /// </summary>
        private string _AutoIP = csDefaultIP;

        private string _version;
        /// <summary>
        /// The same collection is handed to UsbDeviceDiscovery and wrapped by the list view, so
        /// both work on one list.
        /// </summary>
        private ObservableCollection<UsbDevice> _usbDevices = new ObservableCollection<UsbDevice>();
        private ListCollectionView _viewUsbDevices;
        UsbDeviceDiscovery _usbDiscovery;

        // Constructor: called when class is instantiated
        public Window1()
		{
            InitializeComponent();

            _version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            Title += " v" + _version;

            // The discovery object receives the collection that Window_Loaded later wraps for the
            // device list.
            _usbDiscovery = new UsbDeviceDiscovery(_usbDevices);

            // The list view and the command-line checks wait for Loaded, because they change
            // controls created by InitializeComponent.
            Loaded += new RoutedEventHandler(Window_Loaded);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Selection changes in this view raise usbDeviceListSelChng, which connects the device
            // and enables the controls.
            _viewUsbDevices = new ListCollectionView(_usbDevices);
            usbDeviceList.ItemsSource = _viewUsbDevices;
            // The "not found" text stays visible until a device is selected.
            UsbDeviceNotFoundTxtBlk.Visibility = Visibility.Visible;

            // command line arguments
            foreach (string arg in Environment.GetCommandLineArgs())
            {
                int result;
                // The first argument is the program path, so it never matches. String.Compare
                // returns 0 only for an exact, case-sensitive match of the whole argument.
                result = System.String.Compare(arg, "ultra");
                if (result == 0)
                {
                    SetDefaultIpBtn.Visibility = Visibility.Visible;
                    SetSerialNumber.Visibility = Visibility.Visible;
                    UnitSerialNumberBox.IsReadOnly = false;
                }
                // "ultratest" turns on everything that "ultra" does and also shows the test group.
                result = System.String.Compare(arg, "ultratest");
                if (result == 0)
                {
                    SetDefaultIpBtn.Visibility = Visibility.Visible;
                    SetSerialNumber.Visibility = Visibility.Visible;
                    UnitSerialNumberBox.IsReadOnly = false;
                    TestGroup.Visibility = Visibility.Visible;
                }
            }

            // With the test group hidden the window is narrowed to 650, which leaves out the space
            // the test controls would take.
            if (TestGroup.Visibility == Visibility.Collapsed)
            {
                Width = 650;
            }
        }

        /// <summary>
        /// Writes the three current address properties to the device, then gives focus back to the
        /// device list.
        /// </summary>
        private void SetIP(object sender, RoutedEventArgs e)
        {
            SetUnitIP();
            usbDeviceList.Focus();
        }

        /// <summary>
        /// The properties are set first, because SetUnitIP reads IPAddress, SubMask and Gateway
        /// when it builds its commands.
        /// </summary>
        private void SetDefaultIP(object sender, RoutedEventArgs e)
        {
            IPAddress = csDefaultIP;
            SubMask = csDefaultSubMask;
            Gateway = csDefaultGateway;
            SetUnitIP();
            usbDeviceList.Focus();
        }

        // used by factory to program an ip addr derived from the serial number
        private void SetSerialIP(object sender, RoutedEventArgs e)
        {
            // _AutoIP is only as current as the last UpdateUI or SetSerial call. Before either
            // runs it still equals csDefaultIP.
            IPAddress = _AutoIP;
            SubMask = csDefaultSubMask;
            Gateway = csDefaultGateway;
            SetUnitIP();
            usbDeviceList.Focus();
        }

        private void SetUnitIP()
        {
            string readBuffer = null;
            // Requires a selected device. The controls that call this are disabled whenever the
            // selection is empty.
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            usbDevice.ReadTimeout = cUsbReadtimeout;

            string ip = "jsd100.sys.ip" + '\t';
            ip += IPAddress.Replace('.', '\t');
            ip += '\r';
            usbDevice.Send(ip);
            usbDevice.Read(ref readBuffer);

            string mask = "jsd100.sys.mask" + '\t';
            mask += SubMask.Replace('.', '\t');
            mask += '\r';
            usbDevice.Send(mask);
            usbDevice.Read(ref readBuffer);

            string gateway = "jsd100.sys.gateway" + '\t';
            gateway += Gateway.Replace('.', '\t');
            gateway += '\r';
            usbDevice.Send(gateway);
            usbDevice.Read(ref readBuffer);

            string cmd = "jsd100.sys.save_settings" + '\r';
            usbDevice.Send(cmd);
            // The save reply can take longer than ordinary queries, so the longer timeout covers
            // this one Read.
            usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
            usbDevice.Read(ref readBuffer);
            // Restored so that later commands on the same device go back to the short timeout.
            usbDevice.ReadTimeout = cUsbReadtimeout;
        }

        // connects to the selected device and enables the controls
        private void usbDeviceListSelChng(object sender, SelectionChangedEventArgs e)
        {
            // The device selected before is disconnected, so that its USB handle is closed.
            foreach (UsbDevice removed in e.RemovedItems)
                removed.Disconnect();

            // Selection becomes null when the list empties or is cleared. The controls that act on
            // the device are disabled again until a device is selected.
            if (usbDeviceList.SelectedItem == null)
            {
                UsbDeviceNotFoundTxtBlk.Visibility = Visibility.Visible;
                foreach (Control control in new Control[] { SetIpBtn, AddressBox, SubMaskBox, GatewayBox, HostNameBox,
                    UnitSerialNumberBox, SetHostName, SetSerialNumber, RefreshBtn, SetDefaultIpBtn, TestRS485Btn,
                    CopyFlashBtn, Setup485Btn, TestFlashBtn, SetAutoIpBtn, SetTimeBtn, CopyToSdBtn, GetDiStatusBtn,
                    TemperatureBtn, SetAesUpdateRateBtn, AesEntryBox, LogEntryBox, LogEntryBtn })
                    control.IsEnabled = false;
                return;
            }

            // The new selection is connected before UpdateUI, because UpdateUI sends queries to it
            // at once.
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.Connect();

            usbDeviceList.Focus();
            // Values are read from the device before the controls are enabled, so the fields show
            // its settings rather than the defaults.
            UpdateUI();

            SetIpBtn.IsEnabled = true;
            UsbDeviceNotFoundTxtBlk.Visibility = Visibility.Hidden;
            UsbDeviceNotFoundTxtBlk.Text = " ";
            UsbDeviceFoundTxtBlk.Visibility = Visibility.Visible;
            AddressBox.IsEnabled = true;
            SubMaskBox.IsEnabled = true;
            GatewayBox.IsEnabled = true;
            HostNameBox.IsEnabled = true;
            UnitSerialNumberBox.IsEnabled = true;
            SetHostName.IsEnabled = true;
            SetSerialNumber.IsEnabled = true;
            RefreshBtn.IsEnabled = true;
            SetDefaultIpBtn.IsEnabled = true;
            TestRS485Btn.IsEnabled = true;
            CopyFlashBtn.IsEnabled = true;
            Setup485Btn.IsEnabled = true;
            TestFlashBtn.IsEnabled = true;
            SetAutoIpBtn.IsEnabled = true;
            SetTimeBtn.IsEnabled = true;
            CopyToSdBtn.IsEnabled = true;
            GetDiStatusBtn.IsEnabled = true;
            TemperatureBtn.IsEnabled = true;
            SetAesUpdateRateBtn.IsEnabled = true;
            AesEntryBox.IsEnabled = true;
            SetAutoIpBtn.IsEnabled = true;
            LogEntryBox.IsEnabled = true;
            LogEntryBtn.IsEnabled = true;
        }

        /// <summary>
        /// Upper-cases HostName, writes it back to the field, sends jsd100.sys.netname with that
        /// value and then saves the settings.
        /// </summary>
        private void SetName(object sender, RoutedEventArgs e)
        {
            string hl7rxAddr = null;
            string readBuffer = null;

            // change host name to all uppdercase
            hl7rxAddr = HostName.ToUpper();
            HostName = hl7rxAddr;

            // set host name in device
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            string cmd = "jsd100.sys.netname" + '\t';
            cmd += hl7rxAddr + '\r';
            usbDevice.Send(cmd);
            usbDevice.Read(ref readBuffer);

            // save settings
            cmd = "jsd100.sys.save_settings" + '\r';
            usbDevice.Send(cmd);
            // Only the save reply is awaited with the longer timeout. The netname reply above uses
            // the short one.
            usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
            usbDevice.Read(ref readBuffer);

            // prepare to wind things down
            usbDeviceList.Focus();
        }

        /// <summary>
        /// Writes UnitSerialNumber, reads the value back from the device and shows it padded,
        /// recomputes _AutoIP from it, then saves the settings.
        /// </summary>
        private void SetSerial(object sender, RoutedEventArgs e)
        {
            // set serial number in device
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            string cmd = "jsd100.sys.serialnumber" + '\t';
            cmd += UnitSerialNumber + '\r';
            usbDevice.Send(cmd);

            // read (verify) serial number was stuffed in device
            string response = null;
            // This Read takes the reply to the write. The following query's reply then replaces it
            // in response.
            usbDevice.Read(ref response);
            cmd = "jsd100.sys.serialnumber" + '\r';
            usbDevice.Send(cmd);
            usbDevice.Read(ref response);

            // Clean up serial number and pad with zeros
            string serial = response.Trim('\r');
            int l = serial.Length;
            if (l < 6)
            {
                l = 6 - l;
                string s = null;
                while (l > 0)
                {
                    s += "0";
                    l--;
                }
                UnitSerialNumber = s;
                UnitSerialNumber += serial;
            }
            else
            {
                // A value of six or more characters is kept as it is.
                UnitSerialNumber = serial;
            }

            // Autogenerate an IP based on serial #
            int i = _AutoIP.LastIndexOf('.') + 1;
            string ips = _AutoIP.Remove(i);
            // The char '1' plus a string gives a string. The serial is at least six characters
            // after padding, so Substring always has two characters to take.
            ips += '1' + UnitSerialNumber.Substring(UnitSerialNumber.Length - 2);
            _AutoIP = ips;

            // save settings
            cmd = "jsd100.sys.save_settings" + '\r';
            usbDevice.Send(cmd);
            usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
            usbDevice.Read(ref response);

            //wind things down
            usbDeviceList.Focus();
        }

        /// <summary>
        /// Clears the last test result, then reads every setting from the selected device again.
        /// </summary>
        private void Refresh(object sender, RoutedEventArgs e)
        {
            TestResultTxtBlk.Text = null;
            UpdateUI();
            usbDeviceList.Focus();
        }

        /// <summary>
        /// Queries the address, mask, gateway, host name and serial number in that order, and each
        /// Read waits for one reply. The tab-separated replies become dotted strings, and the
        /// trailing carriage return is trimmed.
        /// </summary>
        private void UpdateUI()
        {
            string readBuffer = null;
            string ip = null;
            string mask = null;
            string gateway = null;
            string hostName = null;
            string serialNumber = null;

            // read ip address
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            string cmd = "jsd100.sys.ip" + '\r';
            usbDevice.Send(cmd);
            usbDevice.Read(ref readBuffer);
            ip = readBuffer.Replace('\t', '.');
            IPAddress = ip.Trim('\r');

            // read sub mask
            cmd = "jsd100.sys.mask" + '\r';
            usbDevice.Send(cmd);
            usbDevice.Read(ref mask);
            mask = mask.Replace('\t', '.');
            SubMask = mask.Trim('\r');

            // read gateway
            cmd = "jsd100.sys.gateway" + '\r';
            usbDevice.Send(cmd);
            usbDevice.Read(ref gateway);
            gateway = gateway.Replace('\t', '.');
            Gateway = gateway.Trim('\r');

            // read host name
            cmd = "jsd100.sys.netname" + '\r';
            usbDevice.Send(cmd);
            usbDevice.Read(ref hostName);
            // The host name is cut at the first space when one comes after the first character.
            // Otherwise only the carriage return is trimmed, so a leading space is kept.
            int found = hostName.IndexOf(' ');
            if (found > 0)
            {
                HostName = hostName.Remove(found);
            }
            else
            {
                HostName = hostName.Trim('\r');
            }

            // read unit serial number
            cmd = "jsd100.sys.serialnumber" + '\r';
            usbDevice.Send(cmd);
            // The ip variable is reused to hold the serial number reply.
            usbDevice.Read(ref ip);
            serialNumber = ip.Trim('\r');

            // For these two values the serial field becomes editable and SerialNumberError is
            // shown in place of HostNameError. Any other value hides SerialNumberError and shows
            // HostNameError.
            if (serialNumber == "12345" || serialNumber == "012345")
            {
                SetSerialNumber.Visibility = Visibility.Visible;
                UnitSerialNumberBox.IsReadOnly = false;
                SerialNumberError.Visibility = Visibility.Visible;
                HostNameError.Visibility = Visibility.Hidden;
            }
            else
            {
                SerialNumberError.Visibility = Visibility.Hidden;
                HostNameError.Visibility = Visibility.Visible;
            }

            // Same six-character zero padding as SetSerial, so the _AutoIP step below can always
            // take the last two characters.
            int l = serialNumber.Length;
            if (l < 6)
            {
                l = 6 - l;
                string s = null;
                while (l > 0)
                {
                    s += "0";
                    l--;
                }
                UnitSerialNumber = s;
                UnitSerialNumber += serialNumber;
            }
            else
            {
                UnitSerialNumber = serialNumber;
            }

            // Autogenerate an IP based on serial #
            int i = _AutoIP.LastIndexOf('.') + 1;
            ip = _AutoIP.Remove(i);
            ip += '1' + UnitSerialNumber.Substring(UnitSerialNumber.Length - 2);
            _AutoIP = ip;
        }

        /// <summary>
        /// Sends "test!" out with tx485, then asks rx485 for what came back. The test passes only
        /// when the second reply ends with "test!\r".
        /// </summary>
        private void TestRS485(object sender, RoutedEventArgs e)
        {
            string rx = null;
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            // transmit byte array
            string tx = "tx485" + '\t' + "test!" + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);

            // receive byte array
            tx = "rx485" + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);

            if (rx.EndsWith("test!\r"))
            {
                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = '\t' + "Test Pass";
            }
            else
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Test Failed :" + rx;
            }

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Runs checkextflash and looks for each of the three "FlashN ok" markers in the single
        /// reply. The test passes only if all three are present.
        /// </summary>
        private void TestFlash(object sender, RoutedEventArgs e)
        {
            string response = null;
            int f0;
            int f1;
            int f2;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            // get result of ext flash check
            string tx = "checkextflash" + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref response);

            // check results
            f0 = response.IndexOf("Flash0 ok");
            f1 = response.IndexOf("Flash1 ok");
            f2 = response.IndexOf("Flash2 ok");

            if (f0 != -1 && f1 != -1 && f2 != -1)
            {
                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = '\t' + "Test Pass";
            }
            else
            {
                // Only the banks whose marker is missing are listed, so a reply with just Flash1
                // missing gives "\nFlash 1 ".
                response = '\n' + (f0 < 0 ? "Flash 0 " : "");
                response += (f1 < 0 ? "Flash 1 " : "");
                response += (f2 < 0 ? "Flash 2 " : "");
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Test Failed :" + response;
            }

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Asks the device to copy its code into restore flash. A reply of exactly "0\r" counts as
        /// success, and any other reply is shown as a failure.
        /// </summary>
        private void CopyPicFlash(object sender, RoutedEventArgs e)
        {
            string rx = null;

            // transmit 
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            string tx = "CopyPicCodeToRestoreFlash" + '\r';
            usbDevice.Send(tx);
            // The timeout is raised before the Read, because the Read is the call that waits for
            // the copy to finish.
            usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;

            usbDevice.Read(ref rx);
            usbDevice.ReadTimeout = cUsbReadtimeout;

            if (rx != "0\r")
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Copy PIC To Flash Failed :" + rx;
            }
            else
            {
                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = '\t' + "Copied PIC To Flash";
            }

            usbDeviceList.Focus();
        }

        // copy the current settings to the SD card
        private void CopyToSd(object sender, RoutedEventArgs e)
        {
            // Same pattern as CopyPicFlash, using save_settings_sd. Success is an exact "0\r"
            // reply.
            string rx = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;

            string tx = "jsd100.sys.save_settings_sd" + '\r';
            usbDevice.Send(tx);
            usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;

            usbDevice.Read(ref rx);
            usbDevice.ReadTimeout = cUsbReadtimeout;

            if (rx != "0\r")
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Copy To SD Fail: " + rx;
            }
            else
            {
                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = '\t' + "Copied To SD";
            }

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Sends the current time as whole seconds since the Unix epoch, then shows the device's
        /// reply as a UTC date and time when it parses as a number.
        /// </summary>
        private void SetTime(object sender, RoutedEventArgs e)
        {
            double elapsedSecs;
            UInt32 utcTime;

            // get elapsed seconds since 1/1/1970
            elapsedSecs = (DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
            // The cast drops the fractional part, so 1.9 elapsed seconds is sent as 1.
            utcTime = (UInt32)elapsedSecs;

            // transmit
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            string tx = "jsd100.sys.time" + '\t' + utcTime.ToString() + '\r';
            usbDevice.Send(tx);

            string rx = null;
            usbDevice.Read(ref rx);

            // A reply shorter than three characters, or one that is not a number, is treated as a
            // failure.
            if (rx.Length < 3 || !double.TryParse(rx, out elapsedSecs))
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Set Time Failed :" + rx;
            }
            else
            {
                // The parsed seconds are added to the epoch and formatted with the current
                // culture's "G" pattern.
                DateTime s = new DateTime(1970, 1, 1, 0, 0, 0, 0).AddSeconds(elapsedSecs);

                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = "UTC: " + s.ToString("G");
            }

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Sends test485 with argument 1. A reply of exactly "1\r" means the device reports the
        /// RS-485 test as ready.
        /// </summary>
        private void Setup485(object sender, RoutedEventArgs e)
        {
            string rx = null;

            // transmit
            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            string tx = "test485" + '\t' + '1' + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);

            if (rx != "1\r")
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Setup 485 Test Failed :" + rx;
            }
            else
            {
                TestResultTxtBlk.Foreground = Brushes.Blue;
                TestResultTxtBlk.Text = '\t' + "485 Test Ready";
            }

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Queries jsd100.sys.di80 and then jsd100.sys.di84. A reply of "1\r" means installed, and
        /// the two results are joined, for example "DI80 Installed: No DI84".
        /// </summary>
        private void DIStatus(object sender, RoutedEventArgs e)
        {
            string rx = null;
            string tf = null;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            string tx = "jsd100.sys.di80" + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);

            if (rx == "1\r")
            {
                tf = "DI80 Installed";
            }
            else
            {
                tf = "No DI80";
            }

            tx = "jsd100.sys.di84" + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);

            if (rx == "1\r")
            {
                tf += ": DI84 Installed";
            }
            else
            {
                tf += ": No DI84";
            }

            TestResultTxtBlk.Foreground = Brushes.Blue;
            TestResultTxtBlk.Text = tf;

            usbDeviceList.Focus();
        }

        private void Temperature(object sender, RoutedEventArgs e)
        {
            string rx = null;
            double convertTemp;

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            string tx = "jsd100.sys.temperature" + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);

            // The reading comes in hundredths of a degree, so "2150" is shown as 21.5 °C. A reply
            // that is not a number is shown as a failure.
            if (!double.TryParse(rx, out convertTemp))
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Temperature Failed :" + rx;
            }
            else
            {
                convertTemp /= 100.0;

                TestResultTxtBlk.Foreground = Brushes.Blue;
                // The text uses the current culture's number format, which is also the format
                // TryParse applies to the reply above.
                TestResultTxtBlk.Text = convertTemp.ToString() + " °C";
            }

            usbDeviceList.Focus();
        }

        /// <summary>
        /// Sends the text of LogEntryBox to jsd100.sys.log_write. It must be 1 to 50 characters,
        /// and the device's reply is read but not checked.
        /// </summary>
        private void LogEntry(object sender, RoutedEventArgs e)
        {
            string rx = null;

            if (LogEntryBox.Text.Length == 0)
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "No Event Text Entered";
                return;
            }

            if (LogEntryBox.Text.Length > 50)
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Text Too Long";
                return;
            }

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            string tx = "jsd100.sys.log_write" + '\t' + LogEntryBox.Text + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);
            usbDeviceList.Focus();
        }

        /// <summary>
        /// Sends the seconds value typed in AesEntryBox, shows the device's reply followed by 's',
        /// then saves the settings.
        /// </summary>
        private void SetAesUpdateRate(object sender, RoutedEventArgs e)
        {
            string rx = null;

            // check for numerical value
            try
            {
                // This call only checks the format, so empty, non-numeric or too large text is
                // rejected. The text is then sent exactly as typed.
                System.Convert.ToInt32(AesEntryBox.Text);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                TestResultTxtBlk.Foreground = Brushes.Red;
                TestResultTxtBlk.Text = "Value must be numerical.";
                return;
            }

            UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
            usbDevice.ReadTimeout = cUsbReadtimeout;

            // transmit
            string tx = "jsd100.sys.aes_error_free_seconds" + '\t' + AesEntryBox.Text + '\r';
            usbDevice.Send(tx);
            usbDevice.Read(ref rx);

            TestResultTxtBlk.Foreground = Brushes.Blue;
            // The shown rate comes from the device's reply, not from the entered text. A reply of
            // "30\r" shows "AES Update Rate: 30s".
            TestResultTxtBlk.Text = "AES Update Rate: " + rx.Trim('\r') + 's';

            // save updated setting
            tx = "jsd100.sys.save_settings" + '\r';
            usbDevice.Send(tx);
            // The current timeout is kept so that it can be put back after the save reply.
            _UsbReadTimeout = usbDevice.ReadTimeout;
            usbDevice.ReadTimeout = cUsbReadTimeoutCopyPic;
            usbDevice.Read(ref rx);
            usbDevice.ReadTimeout = _UsbReadTimeout;

            usbDeviceList.Focus();
        }

        /// <summary>
        /// The selected device is disconnected on close. JSDDataSource.Instance.Destroy runs only
        /// when a device is selected.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (usbDeviceList.SelectedItem != null)
            {
                // disconnect usb device
                UsbDevice usbDevice = usbDeviceList.SelectedItem as UsbDevice;
                usbDevice.Disconnect();

                // Ensure data source singleton is destroyed
                JSDDataSource.Instance.Destroy();
            }
        }

        /// <summary>
        /// Closing the window raises Window_Closing, which disconnects the selected device.
        /// </summary>
        private void IpSetCancel(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
