/*
 * Keeps the settings of one crossover band of one channel and mirrors them to the unit as
 * tab-separated jsd100.sys.xofilter text commands. Each frequency, Q, gain and delay setter stores
 * its field, sends the new value through Send, then raises its change. The enable flags, mode,
 * channel gain and band flags only raise a change. ExchangeDeviceParams and ExchangeLFEParams pass
 * values through Exchange one at a time, waiting for each reply, and on a read they write the
 * checked reply straight into the field. They and the command builder read _auditorium without a
 * null check, so AssignAuditorium has to come first; only Send skips when it is missing.
 */
using System;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One band of a channel's crossover, with its filters, parametric sections, shelving EQs,
    /// gain and delay. Frequencies are in Hz, gains in dB and delays in ms.
    /// </summary>
    [Serializable()]
    public class CrossoverBand : BindableObject
    {
        /// <summary>
        /// Indexes of the bands in a crossover's band collection, the same as Crossover.Bands.
        /// </summary>
        public static class BandType
        {
            public const int LowBand = 0;
            public const int MidBand = 1;
            public const int HighBand = 2;
        }

        // Accepted unit forms of a reply: 0 to 20000 Hz, -24 to 12 dB, Q up to 10, delay up to
        // 200 ms. Sections a band does not use keep frequency and Q 0 (see Crossover's defaults).
        private const long MaxFreq = 2000000;
        private const long MinGain = -2400;
        private const long MaxGain = 1200;
        private const long MaxQ = 1000;
        private const long MaxDelay = 20000;

        /// <summary>
        /// Left out of serialization, so a deserialized band has no auditorium until
        /// AssignAuditorium runs again. Until then Send does nothing and the exchange methods
        /// cannot build a command.
        /// </summary>
        [NonSerialized()]
        private Auditorium _auditorium;
        /// <summary>
        /// Used as a 1-based index into Config.ChannelsCol: XofilterCommand subtracts 1 before
        /// indexing.
        /// </summary>
        private Channel.Channels _channel;
        /// <summary>
        /// Its integer value goes into every command as the filter index.
        /// </summary>
        private Crossover.Bands _band;
        private CrossoverCollection.CrossoverModes _crossoverMode;
        private double _channelGain;
        private int _hPFreq;
        private int _lPFreq;
        private int _pEQFreq_1;
        private int _pEQFreq_2;
        private int _pEQFreq_3;
        private int _sEQFreq;
        private int _hEQFreq;
        private double _gain;
        private double _delay;
        private double _pEQQ_1;
        private double _pEQQ_2;
        private double _pEQQ_3;
        private double _pEQGain_1;
        private double _pEQGain_2;
        private double _pEQGain_3;
        private double _sEQGain;
        private double _hEQGain;
        private bool _hPFreqEnable;
        private bool _lPFreqEnable;
        private bool _parametricEnable_0;
        private bool _parametricEnable_1;
        private bool _parametricEnable_2;
        private bool _parametricEnable_3;
        private bool _sEQFreqEnable;
        private bool _hEQFreqEnable;
        /// <summary>
        /// Starts true in the constructor. Like the other flags, it is only stored and notified
        /// here, never sent.
        /// </summary>
        private bool _bandActive;
        private bool _crossoverAvailable;

        /// <summary>
        /// Every frequency, gain, Q and delay starts at 0 and every enable starts false. The
        /// auditorium is attached later, so setting a value right after construction changes only
        /// the model.
        /// </summary>
        public CrossoverBand(Channel.Channels channel, Crossover.Bands band, bool crossoverAvail)
        {
            _channel = channel;
            _band = band;
            _crossoverAvailable = crossoverAvail;
            _bandActive = true;
        }

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        /// <summary>
        /// Sends or reads back every value of the band, on the same boards as the channel's
        /// high-pass filter; on any other board it does nothing.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Analog8 &&
                _auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Analog16 &&
                _auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.AES_EBU)
                return;

            // These 17 calls run strictly in sequence, because each Exchange blocks on its reply.
            // A read that fails leaves only that field as it was and goes on to the next. The
            // enable flags, CrossoverMode, ChannelGain and the band flags are never exchanged. The
            // frequency lambdas cast to int, so any fraction from FromUnitLong is dropped.
            Exchange(send, "hpf", "HPFreq", _hPFreq, 0, 0, MaxFreq, value => _hPFreq = (int)value);
            Exchange(send, "lpf", "LPFreq", _lPFreq, 0, 0, MaxFreq, value => _lPFreq = (int)value);
            // The decimals argument is 0 for frequencies, 1 for gains and 2 for Q and delay. The
            // setters pass the same digits to Send, and the two paths should stay in step so both
            // produce the same unit form.
            Exchange(send, "gain", "Gain", _gain, 1, MinGain, MaxGain, value => _gain = value);
            Exchange(send, "delay", "Delay", _delay, 2, 0, MaxDelay, value => _delay = value);
            Exchange(send, "peq1f", "PEQFreq_1", _pEQFreq_1, 0, 0, MaxFreq, value => _pEQFreq_1 = (int)value);
            Exchange(send, "peq1q", "PEQQ_1", _pEQQ_1, 2, 0, MaxQ, value => _pEQQ_1 = value);
            Exchange(send, "peq1g", "PEQGain_1", _pEQGain_1, 1, MinGain, MaxGain, value => _pEQGain_1 = value);
            Exchange(send, "peq2f", "PEQFreq_2", _pEQFreq_2, 0, 0, MaxFreq, value => _pEQFreq_2 = (int)value);
            Exchange(send, "peq2q", "PEQQ_2", _pEQQ_2, 2, 0, MaxQ, value => _pEQQ_2 = value);
            Exchange(send, "peq2g", "PEQGain_2", _pEQGain_2, 1, MinGain, MaxGain, value => _pEQGain_2 = value);
            Exchange(send, "peq3f", "PEQFreq_3", _pEQFreq_3, 0, 0, MaxFreq, value => _pEQFreq_3 = (int)value);
            Exchange(send, "peq3q", "PEQQ_3", _pEQQ_3, 2, 0, MaxQ, value => _pEQQ_3 = value);
            Exchange(send, "peq3g", "PEQGain_3", _pEQGain_3, 1, MinGain, MaxGain, value => _pEQGain_3 = value);
            Exchange(send, "seqf", "SEQFreq", _sEQFreq, 0, 0, MaxFreq, value => _sEQFreq = (int)value);
            Exchange(send, "seqg", "SEQGain", _sEQGain, 1, MinGain, MaxGain, value => _sEQGain = value);
            Exchange(send, "heqf", "HEQFreq", _hEQFreq, 0, 0, MaxFreq, value => _hEQFreq = (int)value);
            Exchange(send, "heqg", "HEQGain", _hEQGain, 1, MinGain, MaxGain, value => _hEQGain = value);
        }

        /// <summary>
        /// For the LFE low band on a unit with no output board. Crossover.CrossoverMode clears
        /// every filter and EQ enable of the LFE bands (its low-pass runs through the LFE
        /// parametric EQ), so only the gain and the delay take effect.
        /// </summary>
        public void ExchangeLFEParams(bool send)
        {
            // Uses the same gain and delay parameters as ExchangeDeviceParams. The unit therefore
            // addresses them under this band's own channel code and filter index.
            Exchange(send, "gain", "Gain", _gain, 1, MinGain, MaxGain, value => _gain = value);
            Exchange(send, "delay", "Delay", _delay, 2, 0, MaxDelay, value => _delay = value);
        }

        /// <summary>
        /// Sends the value in unit form, or with send false queries it. The value the unit reported
        /// is stored and its property's change raised, without sending it back; nothing is stored
        /// when no reply came, or when the reply does not parse or lies outside min..max (unit
        /// form), which is logged.
        /// </summary>
        private void Exchange(bool send, string parameter, string property, double value, int decimals, long min, long max,
            Action<double> store)
        {
            // With send true the unit value is appended after a tab and the line sets the value.
            // With send false the bare line acts as a query.
            string command = XofilterCommand(parameter);
            if (send)
                command += "\t" + value.ToUnitLong(decimals).ToString();
            JSDCommand cmd = new JSDCommand(_auditorium.Connection, command);
            // The command is dispatched first and then awaited, so the calling thread blocks until
            // the reply or the wait gives up.
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            // A stored value needs a reply, a read and exactly one result line. On a send the
            // reply is awaited but ignored. A read answered with zero or several lines is dropped
            // without a log entry.
            if (cmd.WaitForResponse() && !send && cmd.Result.Count == 1)
            {
                long reply;
                // Range checks use the raw parsed long, before conversion. For example, a gain
                // reply of " 800 " trims, parses and lies within -2400..1200, so it is stored. A
                // reply of "1300" or "abc" falls through to the log.
                if (long.TryParse(cmd.Result[0].Trim(), out reply) && reply >= min && reply <= max)
                {
                    store(reply.FromUnitLong());
                    RaisePropertyChanged(property);
                    // The return keeps an accepted reply out of the failure log below.
                    return;
                }
                // The log entry shows the reply text and the command line, with its trailing
                // carriage return removed.
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
            }
        }

        /// <summary>
        /// Used by the setters as a send-only path. Unlike Exchange, it does not wait for a
        /// response.
        /// </summary>
        private void Send(string parameter, double value, int decimals)
        {
            // The auditorium is null before AssignAuditorium and after deserialization. The setter
            // has already stored the value and still raises its change.
            if (_auditorium == null)
                return;

            // A value set while updates are deferred or the connection is down stays only in the
            // field. This method keeps no record of it, so it reaches the unit only when
            // ExchangeDeviceParams(true) later sends the field.
            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                    XofilterCommand(parameter) + "\t" + value.ToUnitLong(decimals).ToString()));
        }

        /// <summary>
        /// The band's filter index is its band number, 0 to 3; the high-pass filter uses 16.
        /// </summary>
        private string XofilterCommand(string parameter)
        {
            // For example, a channel whose enum value is 1 reads ChannelsCol[0]. A value outside
            // the collection throws here, before anything is sent.
            string code = _auditorium.Config.ChannelsCol[(int)_channel - 1].ChannelIdCode;
            // For example, band value 1 with parameter "gain" builds "jsd100.sys.xofilter", a tab,
            // the channel code, a tab, "1", a tab and "gain".
            return String.Format("jsd100.sys.xofilter\t{0}\t{1}\t{2}", code, ((int)_band).ToString(), parameter);
        }

        #region Properties

        public Crossover.Bands Band
        {
            get { return _band; }
        }

        public CrossoverCollection.CrossoverModes CrossoverMode
        {
            get { return _crossoverMode; }
            // Stored and notified only. No command for the mode goes out from this class.
            set
            {
                if (value != _crossoverMode)
                {
                    _crossoverMode = value;
                    RaisePropertyChanged("CrossoverMode");
                }
            }
        }

        /// <summary>
        /// The channel's output trim, given to every band of its crossover.
        /// </summary>
        public double ChannelGain
        {
            get { return _channelGain; }
            // Stored and notified only; this class never sends it or reads it from the unit.
            set
            {
                if (value != _channelGain)
                {
                    _channelGain = value;
                    RaisePropertyChanged("ChannelGain");
                }
            }
        }

        /// <summary>
        /// None of the enable flags here is sent or exchanged with the unit. They only drive
        /// listeners through their change notifications.
        /// </summary>
        public bool HPFreqEnable
        {
            get { return _hPFreqEnable; }
            set
            {
                if (value != _hPFreqEnable)
                {
                    _hPFreqEnable = value;
                    RaisePropertyChanged("HPFreqEnable");
                }
            }
        }

        public bool LPFreqEnable
        {
            get { return _lPFreqEnable; }
            set
            {
                if (value != _lPFreqEnable)
                {
                    _lPFreqEnable = value;
                    RaisePropertyChanged("LPFreqEnable");
                }
            }
        }

        public bool ParametricEnable_0
        {
            get { return _parametricEnable_0; }
            set
            {
                if (value != _parametricEnable_0)
                {
                    _parametricEnable_0 = value;
                    RaisePropertyChanged("ParametricEnable_0");
                }
            }
        }

        public bool ParametricEnable_1
        {
            get { return _parametricEnable_1; }
            set
            {
                if (value != _parametricEnable_1)
                {
                    _parametricEnable_1 = value;
                    RaisePropertyChanged("ParametricEnable_1");
                }
            }
        }

        public bool ParametricEnable_2
        {
            get { return _parametricEnable_2; }
            set
            {
                if (value != _parametricEnable_2)
                {
                    _parametricEnable_2 = value;
                    RaisePropertyChanged("ParametricEnable_2");
                }
            }
        }

        public bool ParametricEnable_3
        {
            get { return _parametricEnable_3; }
            set
            {
                if (value != _parametricEnable_3)
                {
                    _parametricEnable_3 = value;
                    RaisePropertyChanged("ParametricEnable_3");
                }
            }
        }

        public bool SEQFreqEnable
        {
            get { return _sEQFreqEnable; }
            set
            {
                if (value != _sEQFreqEnable)
                {
                    _sEQFreqEnable = value;
                    RaisePropertyChanged("SEQFreqEnable");
                }
            }
        }

        public bool HEQFreqEnable
        {
            get { return _hEQFreqEnable; }
            set
            {
                if (value != _hEQFreqEnable)
                {
                    _hEQFreqEnable = value;
                    RaisePropertyChanged("HEQFreqEnable");
                }
            }
        }

        /// <summary>
        /// Only raises a change when the value differs, like every setter here. Setting the current
        /// value again notifies nothing.
        /// </summary>
        public bool BandActive
        {
            get { return _bandActive; }
            set
            {
                if (value != _bandActive)
                {
                    _bandActive = value;
                    RaisePropertyChanged("BandActive");
                }
            }
        }

        /// <summary>
        /// The initial value comes from the constructor's crossoverAvail argument.
        /// </summary>
        public bool CrossoverAvailable
        {
            get { return _crossoverAvailable; }
            set
            {
                if (value != _crossoverAvailable)
                {
                    _crossoverAvailable = value;
                    RaisePropertyChanged("CrossoverAvailable");
                }
            }
        }

        public int HPFreq
        {
            get { return _hPFreq; }
            // The order is store, send, notify. Send reads the new field value, and listeners are
            // told only after the command has been dispatched or skipped.
            set
            {
                // Exchange writes _hPFreq directly after a read. Setting the value just read back
                // is therefore a no-op that sends nothing.
                if (value != _hPFreq)
                {
                    _hPFreq = value;
                    Send("hpf", _hPFreq, 0);
                    RaisePropertyChanged("HPFreq");
                }
            }
        }

        public int LPFreq
        {
            get { return _lPFreq; }
            set
            {
                if (value != _lPFreq)
                {
                    _lPFreq = value;
                    // Goes out as "lpf" with 0 decimals, the same parameter and digits that
                    // ExchangeDeviceParams uses for LPFreq.
                    Send("lpf", _lPFreq, 0);
                    RaisePropertyChanged("LPFreq");
                }
            }
        }

        public int PEQFreq_1
        {
            get { return _pEQFreq_1; }
            set
            {
                if (value != _pEQFreq_1)
                {
                    _pEQFreq_1 = value;
                    Send("peq1f", _pEQFreq_1, 0);
                    RaisePropertyChanged("PEQFreq_1");
                }
            }
        }

        public int PEQFreq_2
        {
            get { return _pEQFreq_2; }
            set
            {
                if (value != _pEQFreq_2)
                {
                    _pEQFreq_2 = value;
                    Send("peq2f", _pEQFreq_2, 0);
                    RaisePropertyChanged("PEQFreq_2");
                }
            }
        }

        public int PEQFreq_3
        {
            get { return _pEQFreq_3; }
            set
            {
                if (value != _pEQFreq_3)
                {
                    _pEQFreq_3 = value;
                    Send("peq3f", _pEQFreq_3, 0);
                    RaisePropertyChanged("PEQFreq_3");
                }
            }
        }

        public int SEQFreq
        {
            get { return _sEQFreq; }
            set
            {
                if (value != _sEQFreq)
                {
                    _sEQFreq = value;
                    Send("seqf", _sEQFreq, 0);
                    RaisePropertyChanged("SEQFreq");
                }
            }
        }

        public int HEQFreq
        {
            get { return _hEQFreq; }
            set
            {
                if (value != _hEQFreq)
                {
                    _hEQFreq = value;
                    Send("heqf", _hEQFreq, 0);
                    RaisePropertyChanged("HEQFreq");
                }
            }
        }

        /// <summary>
        /// The double is compared exactly, so even a tiny change in the value sends a new gain with
        /// 1 decimal.
        /// </summary>
        public double Gain
        {
            get { return _gain; }
            set
            {
                if (value != _gain)
                {
                    _gain = value;
                    Send("gain", _gain, 1);
                    RaisePropertyChanged("Gain");
                }
            }
        }

        /// <summary>
        /// Delay goes out with 2 decimals. An accepted reply may reach at most 20000 in unit form
        /// (MaxDelay).
        /// </summary>
        public double Delay
        {
            get { return _delay; }
            set
            {
                if (value != _delay)
                {
                    _delay = value;
                    Send("delay", _delay, 2);
                    RaisePropertyChanged("Delay");
                }
            }
        }

        /// <summary>
        /// The Q values use 2 decimals, and MaxQ bounds only replies read back. A value set here is
        /// sent without a range check.
        /// </summary>
        public double PEQQ_1
        {
            get { return _pEQQ_1; }
            set
            {
                if (value != _pEQQ_1)
                {
                    _pEQQ_1 = value;
                    Send("peq1q", _pEQQ_1, 2);
                    RaisePropertyChanged("PEQQ_1");
                }
            }
        }

        public double PEQQ_2
        {
            get { return _pEQQ_2; }
            set
            {
                if (value != _pEQQ_2)
                {
                    _pEQQ_2 = value;
                    Send("peq2q", _pEQQ_2, 2);
                    RaisePropertyChanged("PEQQ_2");
                }
            }
        }

        public double PEQQ_3
        {
            get { return _pEQQ_3; }
            set
            {
                if (value != _pEQQ_3)
                {
                    _pEQQ_3 = value;
                    Send("peq3q", _pEQQ_3, 2);
                    RaisePropertyChanged("PEQQ_3");
                }
            }
        }

        /// <summary>
        /// Parametric gains use 1 decimal, and replies read back must lie within MinGain..MaxGain.
        /// </summary>
        public double PEQGain_1
        {
            get { return _pEQGain_1; }
            set
            {
                if (value != _pEQGain_1)
                {
                    _pEQGain_1 = value;
                    Send("peq1g", _pEQGain_1, 1);
                    RaisePropertyChanged("PEQGain_1");
                }
            }
        }

        public double PEQGain_2
        {
            get { return _pEQGain_2; }
            set
            {
                if (value != _pEQGain_2)
                {
                    _pEQGain_2 = value;
                    Send("peq2g", _pEQGain_2, 1);
                    RaisePropertyChanged("PEQGain_2");
                }
            }
        }

        public double PEQGain_3
        {
            get { return _pEQGain_3; }
            set
            {
                if (value != _pEQGain_3)
                {
                    _pEQGain_3 = value;
                    Send("peq3g", _pEQGain_3, 1);
                    RaisePropertyChanged("PEQGain_3");
                }
            }
        }

        /// <summary>
        /// The shelving EQ gain is sent as "seqg". ExchangeDeviceParams reads it back under the
        /// same parameter.
        /// </summary>
        public double SEQGain
        {
            get { return _sEQGain; }
            set
            {
                if (value != _sEQGain)
                {
                    _sEQGain = value;
                    Send("seqg", _sEQGain, 1);
                    RaisePropertyChanged("SEQGain");
                }
            }
        }

        /// <summary>
        /// The last of the sent setters. It is sent as "heqg" with 1 decimal, matching the final
        /// call in ExchangeDeviceParams.
        /// </summary>
        public double HEQGain
        {
            get { return _hEQGain; }
            set
            {
                if (value != _hEQGain)
                {
                    _hEQGain = value;
                    Send("heqg", _hEQGain, 1);
                    RaisePropertyChanged("HEQGain");
                }
            }
        }

        #endregion
    }
}
