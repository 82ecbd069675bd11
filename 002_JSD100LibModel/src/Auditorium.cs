using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One auditorium and the unit in it: its connection, the unit's controls and its
    /// configuration. The configuration is kept in a file of its own beside JSDDataSource's file,
    /// written whenever the auditorium itself is saved.
    /// </summary>
    [Serializable()]
    public class Auditorium : BindableObject
    {
        private const int _messageDisplayTime = 5000;

        private string _name;
        private Group _group;
        private Connection _connection;
        private readonly string _configFileName;
        [NonSerialized()]
        private Config _config;
        [NonSerialized()]
        private UnitControl _unitControl;
        [NonSerialized()]
        private ComponentInfo _componentInfo;
        [NonSerialized()]
        private string _statusMessage;
        [NonSerialized()]
        private ImageSource _statusIcon;
        [NonSerialized()]
        private Timer _messageTimer;
        [NonSerialized()]
        private double[] _outputLevels;
        [NonSerialized()]
        private bool _polling;

        public Auditorium(string name)
        {
            _name = name;
            _connection = new NetDevice();
            _configFileName = Guid.NewGuid().ToString() + ".cfg";
            InitializeUnit();
        }

        [OnDeserialized()]
        private void OnDeserialized(StreamingContext context)
        {
            InitializeUnit();
        }

        private void InitializeUnit()
        {
            _unitControl = new UnitControl(this);
            _componentInfo = new ComponentInfo(this);
            _outputLevels = new double[(int)Channel.Channels.CNT - 1];
        }

        /// <summary>
        /// Saving the auditorium saves its configuration, if it was loaded, to its own file.
        /// </summary>
        [OnSerializing()]
        private void OnSerializing(StreamingContext context)
        {
            if (_config != null)
                _config.Save(ConfigFilePath);
        }

        private string ConfigFilePath
        {
            get { return Path.Combine(JSDDataSource.DataStorageDirectory, _configFileName); }
        }

        #region Unit

        /// <summary>
        /// Connects on a background thread: opens the connection, reads the unit's board and
        /// versions, receives every setting and then polls the unit until it is disconnected. The
        /// configuration is loaded first on the calling thread, where the views live.
        /// </summary>
        public void Connect()
        {
            Config config = Config;
            StartUnitThread(delegate { DoConnect(config); }, "Connect");
        }

        public void Disconnect()
        {
            _polling = false;
            _connection.Disconnect();
            string message = ConnectionMessage(Resources.DisconnectNetDeviceSuccess,
                Resources.DisconnectUsbDeviceSuccess, Resources.DisconnectSerialDeviceSuccess);
            JSDDataSource.Instance.LogSystemMessage(message);
            ShowStatusMessage(message, Resources.connect, MessageDisplayTime);
        }

        /// <summary>
        /// Sends every setting of the configuration to the unit on a background thread.
        /// </summary>
        public void SendSettings()
        {
            Config config = Config;
            StartUnitThread(delegate { ExchangeSettings(config, true); }, "Send Settings");
        }

        /// <summary>
        /// Reads every setting of the configuration back from the unit on a background thread.
        /// </summary>
        public void ReceiveSettings()
        {
            Config config = Config;
            StartUnitThread(delegate { ExchangeSettings(config, false); }, "Receive Settings");
        }

        private void StartUnitThread(ThreadStart start, string name)
        {
            Thread thread = new Thread(start);
            thread.Name = name;
            thread.IsBackground = true;
            thread.Start();
        }

        private string ConnectionMessage(string net, string usb, string serial)
        {
            if (_connection is UsbDevice)
                return String.Format(usb, ((UsbDevice)_connection).Port);
            if (_connection is SerialDevice)
                return serial;
            return net;
        }

        private void DoConnect(Config config)
        {
            ShowStatusMessage(ConnectionMessage(Resources.ConnectingNetworkDevice, Resources.ConnectingUsbDevice,
                Resources.ConnectingSerialDevice), Resources.pngConnecting, -1);
            try
            {
                _connection.Connect();
            }
            catch (JSDIOException ex)
            {
                JSDDataSource.Instance.LogSystemMessage(ex.Message);
                ShowStatusMessage(ex.Message, Resources.cancel, MessageDisplayTime);
                return;
            }
            JSDDataSource.Instance.LogSystemMessage(ConnectionMessage(Resources.ConnectNetDeviceSuccess,
                Resources.ConnectUsbDeviceSuccess, Resources.ConnectSerialDeviceSuccess));

            ShowStatusMessage(Resources.QueryingUnitParameters, Resources.pngConnecting, -1);
            if (!_unitControl.ExchangeUnitInfo())
            {
                string message = ConnectionMessage(Resources.ReadFailedNetDeviceNoResponse,
                    Resources.ReadFailedUsbDeviceNoResponse, Resources.ReadFailedSerialDeviceNoResponse);
                JSDDataSource.Instance.LogSystemMessage(message);
                _connection.Disconnect();
                ShowStatusMessage(message, Resources.cancel, MessageDisplayTime);
                return;
            }
            config.ExchangeDeviceParams(false);
            _componentInfo.UpdateComponentInfo();
            JSDDataSource.Instance.LogSystemMessage(Resources.QueryingUnitSuccess);
            ShowStatusMessage(Resources.QueryingUnitSuccess, Resources.connect, MessageDisplayTime);

            _connection.PollStatus = true;
            PollUnit();
        }

        private void ExchangeSettings(Config config, bool send)
        {
            if (!_connection.Connected)
            {
                ShowStatusMessage(Resources.NoConnection, Resources.cancel, MessageDisplayTime);
                return;
            }
            _connection.PollStatus = false;
            ShowStatusMessage(send ? Resources.SendingUnitParameters : Resources.QueryingUnitParameters,
                Resources.pngConnecting, -1);
            config.ExchangeDeviceParams(send);
            _connection.PollStatus = true;
            string done = send ? Resources.SendingUnitSuccess : Resources.ReadSuccess;
            JSDDataSource.Instance.LogSystemMessage(done);
            ShowStatusMessage(done, Resources.connect, MessageDisplayTime);
        }

        /// <summary>
        /// Runs on the connect thread while the unit is connected. With PollStatus set it asks for
        /// the output levels every LevelPollInterval and for the unit's change mask every
        /// StatusPollInterval, and hands a non-zero mask to the configuration.
        /// </summary>
        private void PollUnit()
        {
            int lastStatusPoll = Environment.TickCount;
            _polling = true;
            while (_polling && _connection.Connected)
            {
                Thread.Sleep(Math.Max(_connection.LevelPollInterval, 10));
                if (!_polling || !_connection.Connected || !_connection.PollStatus)
                    continue;

                JSDCommand cmd = new JSDCommand(_connection, "jsd100.sys.levels");
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse())
                    GetLevelsResp(cmd);

                if (Environment.TickCount - lastStatusPoll >= _connection.StatusPollInterval)
                {
                    lastStatusPoll = Environment.TickCount;
                    cmd = new JSDCommand(_connection, "jsd100.sys.status");
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                    long delta;
                    if (cmd.WaitForResponse())
                    {
                        if (!long.TryParse(cmd.Result[0].Trim(), out delta))
                            JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                                cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                        else if (delta != 0)
                            Config.UpdateDelta(delta);
                    }
                }
            }
        }

        /// <summary>
        /// Each field is a channel's output level in unit form of dBFS; a meter shows the top
        /// 60 dB, so -60 dBFS and below is empty and 0 dBFS is full.
        /// </summary>
        private void GetLevelsResp(JSDCommand cmd)
        {
            double[] levels = new double[_outputLevels.Length];
            for (int i = 0; i < levels.Length && i < cmd.Result.Count; i++)
            {
                long level;
                if (!long.TryParse(cmd.Result[i].Trim(), out level))
                {
                    JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                        cmd.Result[i], cmd.ToCommandString().TrimEnd('\r')));
                    return;
                }
                levels[i] = Math.Max(0.0, Math.Min(1.0, (level.FromUnitLong() + 60.0) / 60.0));
            }
            _outputLevels = levels;
            RaisePropertyChanged("OutputLevels");
        }

        #endregion

        #region Configuration File

        /// <summary>
        /// Makes a new default configuration and saves it to the given file.
        /// </summary>
        public void NewConfig(string filepath)
        {
            Config config = Config.New(filepath, this);
            if (config == null)
                return;
            config.AssignAuditorium(this);
            Config = config;
            config.Save(filepath);
        }

        /// <summary>
        /// Loads a configuration file, or imports a JSD-80 file; a file that fails to load leaves
        /// the current configuration.
        /// </summary>
        public void OpenConfig(string filepath)
        {
            Config config = Config.Load(filepath, this);
            if (config != null)
                Config = config;
        }

        public void SaveConfig(string filepath)
        {
            Config.Save(filepath);
        }

        #endregion

        #region Status Message

        public void ShowStatusMessage(string message, Bitmap icon, int displayTime)
        {
            ImageSource image;
            using (MemoryStream stream = new MemoryStream())
            {
                icon.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = stream;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                image = bitmapImage;
            }

            lock (this)
            {
                if (_messageTimer != null)
                    _messageTimer.Dispose();
                _messageTimer = null;
                _statusMessage = message;
                _statusIcon = image;
                // -1 keeps the message until the next one replaces it.
                if (displayTime >= 0)
                    _messageTimer = new Timer(ClearStatusMessage, message, displayTime, Timeout.Infinite);
            }
            RaisePropertyChanged("StatusMessage");
            RaisePropertyChanged("StatusIcon");
        }

        public void ShowStatusMessage(string message, Icon icon, int displayTime)
        {
            ShowStatusMessage(message, icon.ToBitmap(), displayTime);
        }

        private void ClearStatusMessage(object message)
        {
            lock (this)
            {
                if (!ReferenceEquals(message, _statusMessage))
                    return;
                _statusMessage = null;
                _statusIcon = null;
            }
            RaisePropertyChanged("StatusMessage");
            RaisePropertyChanged("StatusIcon");
        }

        public string StatusMessage
        {
            get { return _statusMessage; }
        }

        public ImageSource StatusIcon
        {
            get { return _statusIcon; }
        }

        public int MessageDisplayTime
        {
            get { return _messageDisplayTime; }
        }

        #endregion

        #region Properties

        public string Name
        {
            get { return _name; }
            set
            {
                if (value != _name)
                {
                    _name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        public Group Group
        {
            get { return _group; }
            set
            {
                if (value != _group)
                {
                    _group = value;
                    RaisePropertyChanged("Group");
                }
            }
        }

        /// <summary>
        /// Loaded from the auditorium's own file on first use, or made new when there is none.
        /// </summary>
        public Config Config
        {
            get
            {
                if (_config == null)
                {
                    // Parts of a configuration ask the auditorium for its configuration while
                    // they are assigned to it, so a new one is in place before the file is read.
                    _config = Config.New(ConfigFilePath, this);
                    _config.AssignAuditorium(this);
                    if (File.Exists(ConfigFilePath))
                        OpenConfig(ConfigFilePath);
                }
                return _config;
            }
            set
            {
                if (value != _config)
                {
                    _config = value;
                    RaisePropertyChanged("Config");
                }
            }
        }

        /// <summary>
        /// The link to the unit: at first a network device with no address, until one of the
        /// devices found is chosen.
        /// </summary>
        public Connection Connection
        {
            get { return _connection; }
            set
            {
                if (value != _connection)
                {
                    _connection = value;
                    RaisePropertyChanged("Connection");
                }
            }
        }

        public UnitControl UnitControl
        {
            get { return _unitControl; }
        }

        public ComponentInfo ComponentInfo
        {
            get { return _componentInfo; }
        }

        /// <summary>
        /// The output level of each channel as a fraction of a meter, 0 to 1.
        /// </summary>
        public double[] OutputLevels
        {
            get { return _outputLevels; }
        }

        #endregion
    }
}
