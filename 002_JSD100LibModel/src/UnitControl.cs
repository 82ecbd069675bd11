using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// What the unit reports about itself, read on connect, and the unit-wide controls.
    /// </summary>
    public class UnitControl : BindableObject
    {
        /// <summary>
        /// Default is a unit with no output board.
        /// </summary>
        public enum OutputBoards
        {
            Default = 0,
            Analog8,
            Analog16,
            AES_EBU,
            Iosono,
            CB4P8AX
        }

        private const int AesInputs = 8;

        private static readonly string[] OutputBoardNames = { Resources.NotPresent, "Analog 8", "Analog 16",
                                                              "AES/EBU", "Iosono", "CB4P8AX" };

        private readonly Auditorium _auditorium;
        private OutputBoards _outputBoard;
        private List<string> _version;
        private long _mainPicVer;
        private double _micGain;
        private bool _bypass;
        private bool _autoEqAvail;
        private readonly ObservableCollection<AesStatus>[] _aesInputStatus;
        private bool? _sleepTimerDisable;
        /// <summary>
        /// Sleep timeout in minutes.
        /// </summary>
        private int _sleepTimeout;

        public UnitControl(Auditorium auditorium)
        {
            _auditorium = auditorium;
            // ComponentInfo reads eight version entries, so they are there, empty, before the
            // unit has been read.
            _version = new List<string>(new string[] { "", "", "", "", "", "", "", "" });
            _aesInputStatus = new ObservableCollection<AesStatus>[AesInputs];
            for (int input = 0; input < AesInputs; input++)
                _aesInputStatus[input] = new ObservableCollection<AesStatus>();
        }

        /// <summary>
        /// Reads the board, versions, AES input status and sleep settings; false when the unit
        /// does not answer the first query.
        /// </summary>
        internal bool ExchangeUnitInfo()
        {
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.output_board");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (!cmd.WaitForResponse())
                return false;
            GetOutputBoardResp(cmd);

            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.version");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
                GetVersionResp(cmd);

            for (int input = 1; input <= AesInputs; input++)
            {
                cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.aes_status\t" + input.ToString());
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                if (cmd.WaitForResponse())
                    GetAesStatusResp(cmd, input);
            }

            cmd = new JSDCommand(_auditorium.Connection, "jsd100.sys.sleep");
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse())
                GetSleepResp(cmd);
            return true;
        }

        internal void GetOutputBoardResp(JSDCommand cmd)
        {
            _outputBoard = cmd.Result[0].Trim().FromOutputBoard(cmd);
            RaisePropertyChanged("OutputBoard");
            RaisePropertyChanged("OutputBoardName");
        }

        /// <summary>
        /// Fields 0, 1 and 4 to 7 make the main processor's version, whose field 1 is its date code;
        /// fields 2 and 3 are the two DSP versions. A reply with fewer fields is logged and the
        /// version kept.
        /// </summary>
        internal void GetVersionResp(JSDCommand cmd)
        {
            long mainPicVer;
            if (cmd.Result.Count < 8 || !long.TryParse(cmd.Result[1].Trim(), out mainPicVer))
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    String.Join("\t", cmd.Result.ToArray()), cmd.ToCommandString().TrimEnd('\r')));
                return;
            }
            _version = cmd.Result.ConvertAll(field => field.Trim());
            _mainPicVer = mainPicVer;
            RaisePropertyChanged("Version");
            RaisePropertyChanged("MainPicVer");
        }

        private void GetAesStatusResp(JSDCommand cmd, int input)
        {
            AesStatus status = new AesStatus(cmd.Result[0].Trim() == "1" ? Resources.AESGoodData : Resources.AESunkown);
            ObservableCollection<AesStatus> statusCol = _aesInputStatus[input - 1];
            // The views bind to the lists, so they are changed on the thread that owns them.
            JSDDataSource.Instance.SyncContext.Post(delegate
            {
                statusCol.Clear();
                statusCol.Add(status);
            }, null);
        }

        private void GetSleepResp(JSDCommand cmd)
        {
            int disabled;
            int timeout;
            if (cmd.Result.Count < 2 || !int.TryParse(cmd.Result[0].Trim(), out disabled) || disabled < 0 || disabled > 1 ||
                !int.TryParse(cmd.Result[1].Trim(), out timeout) || timeout < 0)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    String.Join("\t", cmd.Result.ToArray()), cmd.ToCommandString().TrimEnd('\r')));
                return;
            }
            _sleepTimerDisable = disabled == 1;
            _sleepTimeout = timeout;
            RaisePropertyChanged("SleepTimerDisable");
            RaisePropertyChanged("SleepTimeoutHour");
            RaisePropertyChanged("SleepTimeoutMinute");
        }

        private void SetSleepTimeout(int timeout)
        {
            if (timeout != _sleepTimeout)
            {
                _sleepTimeout = timeout;
                SendSleep();
            }
        }

        private void SendSleep()
        {
            RaisePropertyChanged("SleepTimerDisable");
            RaisePropertyChanged("SleepTimeoutHour");
            RaisePropertyChanged("SleepTimeoutMinute");
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                    String.Format("jsd100.sys.sleep\t{0}\t{1}", _sleepTimerDisable == true ? "1" : "0", _sleepTimeout)));
            }
        }

        /// <summary>
        /// Auto EQ is offered for the selected channel when the unit is connected, the channel is
        /// active and the unit's EQ is exchanged for it: one of the unit's channels, and not on an
        /// Iosono board.
        /// </summary>
        public void UpdateAutoEqEnable()
        {
            Channel channel = _auditorium.Config.SelectedChannel;
            bool avail = _auditorium.Connection.Connected && channel.Active &&
                _outputBoard != OutputBoards.Iosono && (int)channel.ChannelId <= UnitChannels;
            if (avail != _autoEqAvail)
            {
                _autoEqAvail = avail;
                RaisePropertyChanged("AutoEqAvail");
            }
        }

        #region Properties

        public OutputBoards OutputBoard
        {
            get { return _outputBoard; }
        }

        public string OutputBoardName
        {
            get { return OutputBoardNames[(int)_outputBoard]; }
        }

        public List<string> Version
        {
            get { return _version; }
        }

        /// <summary>
        /// The main processor's date code, yymmdd.
        /// </summary>
        public long MainPicVer
        {
            get { return _mainPicVer; }
        }

        /// <summary>
        /// A unit with no output board has ten output channels; a board adds the last four.
        /// </summary>
        public int UnitChannels
        {
            get { return _outputBoard == OutputBoards.Default ? 10 : (int)Channel.Channels.CNT - 1; }
        }

        public double MicGain
        {
            get { return _micGain; }
            set
            {
                if (value != _micGain)
                {
                    _micGain = value;
                    RaisePropertyChanged("MicGain");
                    if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                    {
                        JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                            "jsd100.sys.mic_gain\t" + _micGain.ToUnitLong(2).ToString()));
                    }
                }
            }
        }

        /// <summary>
        /// Sent on every set, changed or not, so the unit is sure to follow.
        /// </summary>
        public bool Bypass
        {
            get { return _bypass; }
            set
            {
                _bypass = value;
                RaisePropertyChanged("Bypass");
                if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                {
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                        "jsd100.sys.bypass\t" + (_bypass ? "1" : "0")));
                }
            }
        }

        public bool AutoEqAvail
        {
            get { return _autoEqAvail; }
        }

        /// <summary>
        /// One status list for each of the eight AES inputs.
        /// </summary>
        public ObservableCollection<AesStatus>[] AesInputStatus
        {
            get { return _aesInputStatus; }
        }

        public bool? SleepTimerDisable
        {
            get { return _sleepTimerDisable; }
            set
            {
                if (value != _sleepTimerDisable)
                {
                    _sleepTimerDisable = value;
                    SendSleep();
                }
            }
        }

        /// <summary>
        /// The hours of the sleep timeout as two digits; text that is not a number is ignored.
        /// </summary>
        public string SleepTimeoutHour
        {
            get { return (_sleepTimeout / 60).ToString("00"); }
            set
            {
                int hours;
                if (int.TryParse(value, out hours) && hours >= 0)
                    SetSleepTimeout(hours * 60 + _sleepTimeout % 60);
            }
        }

        /// <summary>
        /// The minutes of the sleep timeout, 0 to 59, as two digits.
        /// </summary>
        public string SleepTimeoutMinute
        {
            get { return (_sleepTimeout % 60).ToString("00"); }
            set
            {
                int minutes;
                if (int.TryParse(value, out minutes) && minutes >= 0 && minutes < 60)
                    SetSleepTimeout(_sleepTimeout / 60 * 60 + minutes);
            }
        }

        #endregion
    }
}
