/*
 * Models one parametric EQ filter (gain, Q, frequency) for one EQ set and one channel, and keeps
 * it in step with the device. Each parameter is held twice: as a double for binding and as a long
 * in device units produced by ToUnitLong. A setter raises change notification and, on the default
 * output board, when the unit value really changes, dispatches a set command unless updates are
 * deferred or the connection is down. ExchangeDeviceParams either sends all three cached unit
 * values or queries them and writes range-checked replies back through the setters.
 * AssignAuditorium must run before either path, because both use _auditorium.
 */
using System;
using System.Windows;
using System.ComponentModel.Design;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    [Serializable()]
    public class ParametricEQ : BindableObject
    {
        [NonSerialized()]
        private Auditorium _auditorium;
        [NonSerialized()]
        private Crossover _crossover;
        [NonSerialized()]
        private CrossoverBand _lowBand;
        /// <summary>
        /// The set and channel are serialized, while the auditorium links are not and are rebuilt
        /// by AssignAuditorium.
        /// </summary>
        private EQ.EQSetType _set;
        private Channel _channel;
        private double _gain;
        /// <summary>
        /// Starts at 0 and changes only when a Gain change passes the board check in the setter.
        /// </summary>
        private long _unitGain;
        private double _Q;
        private long _unitQ;
        private double _freq;
        private long _unitFreq;
        [NonSerialized()]
        private bool _avail;

        public ParametricEQ(EQ.EQSetType set, Channel channel)
        {
            _set = set;
            _channel = channel;

            // Only the LFE channel gets non-zero defaults (Q 0.75, frequency 25); every other
            // channel starts with Q and frequency at 0. Gain starts at 0 for all.
            if (channel.ChannelId == Channel.Channels.LFE)
            {
                _Q = .75;
                _freq = 25;
            }
            // The unit values are derived from the defaults here so that they agree with the
            // doubles before any setter runs.
            _unitQ = _Q.ToUnitLong(2);
            _unitFreq = _freq.ToUnitLong(0);
            _avail = true;
        }

        /// <summary>
        /// Looks up this channel's crossover and its low band in the auditorium configuration.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            _crossover = _auditorium.Config.GetChannelCrossover(_channel.ChannelId);
            _lowBand = _crossover.BandCol[CrossoverBand.BandType.LowBand];
        }

        /// <summary>
        /// Runs gain, Q and frequency in that order, each waiting for its response before the next
        /// is dispatched. A command is the name, the set number as an integer and the channel code,
        /// separated by tabs. With send, the cached unit value is appended as a fourth field, so
        /// for set 2 and unit gain -60 the gain command ends in the channel code, a tab and -60;
        /// without it the command is a query.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
             
            JSDCommand cmd;
            string jsdCmdString;

            jsdCmdString = string.Format("jsd100.sys.parametric.gain\t{0}\t{1}",
                                        ((int)_set).ToString(), _channel.ChannelIdCode);

            if (send)
                jsdCmdString += "\t" + _unitGain.ToString();

            cmd = new JSDCommand(_auditorium.Connection, jsdCmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            // Replies are parsed only when reading. When sending, the response is awaited but its
            // content is ignored.
            if (cmd.WaitForResponse() && !send)
            {
                long gainValue;
                // Accepted range is -1200 to 0 in device units. An out-of-range or unparsable
                // reply is logged and the current value is kept. Assigning through the property
                // raises change notification and refreshes the cached unit value.
                if(!long.TryParse(cmd.Result[0].Trim(), out gainValue) ||
                    gainValue < -1200 || gainValue > 0)
                    JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, cmd.Result[0],
                        cmd.ToCommandString().TrimEnd('\r')));
                else
                    Gain = gainValue.FromUnitLong();
            }

            jsdCmdString = string.Format("jsd100.sys.parametric.q\t{0}\t{1}",
                                        ((int)_set).ToString(), _channel.ChannelIdCode);

            if (send)
                jsdCmdString += "\t" + _unitQ.ToString();

            cmd = new JSDCommand(_auditorium.Connection, jsdCmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                long qValue;
                // Accepted Q range is 50 to 1000 in device units. Anything else, or an unparsable
                // reply, is logged and the current Q is kept.
                if(!long.TryParse(cmd.Result[0].Trim(), out qValue) ||
                    qValue < 50 || qValue > 1000)
                    JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, cmd.Result[0], 
                        cmd.ToCommandString().TrimEnd('\r')));
                else
                    Q = qValue.FromUnitLong();
            }

            jsdCmdString = string.Format("jsd100.sys.parametric.frequency\t{0}\t{1}",
                                        ((int)_set).ToString(), _channel.ChannelIdCode);

            if (send)
                jsdCmdString += "\t" + _unitFreq.ToString();

            cmd = new JSDCommand(_auditorium.Connection, jsdCmdString);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
            if (cmd.WaitForResponse() && !send)
            {
                long freqValue;
                // Accepted frequency range is 2000 to 12000 in device units, checked the same way
                // as gain and Q.
                if(!long.TryParse(cmd.Result[0].Trim(), out freqValue) ||
                    freqValue < 2000 || freqValue > 12000)
                    JSDDataSource.Instance.LogSystemMessage(string.Format(Resources.ParseResultFailed, cmd.Result[0],
                        cmd.ToCommandString().TrimEnd('\r')));
                else
                    Freq = freqValue.FromUnitLong();
            }
        }

        public double Gain
        {
            get { return _gain; }
            set
            {
                // Uses exact comparison, so assigning the current value does nothing and raises no
                // notification.
                if (value != _gain)
                {
                    _gain = value;
                    RaisePropertyChanged("Gain");
                    // Device work happens only on the Default output board and only when the
                    // converted unit value differs. A change that converts to the same unit value
                    // notifies but sends nothing. On other boards _unitGain is not refreshed, so a
                    // later send uses the older value. A value read back by ExchangeDeviceParams
                    // also arrives here and may be sent back as a set command.
                    if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Default && _unitGain != _gain.ToUnitLong(1))
                    {
                        _unitGain = _gain.ToUnitLong(1);
                        // When updates are deferred or the connection is down, the new unit value
                        // is only cached, and a later ExchangeDeviceParams(true) sends it. The set
                        // command is dispatched without waiting for a response.
                        if (! _auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                            // only a change meets this criteria and a change automatically uses the set command
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                                string.Format("jsd100.sys.parametric.gain\t{0}\t{1}\t{2}",
                                ((int)_set).ToString(), _channel.ChannelIdCode, _unitGain.ToString())));
                    }
                }
            }
        }
        public double Q
        {
            get { return _Q; }
            set
            {
                if (value != _Q)
                {
                    _Q = value;
                    RaisePropertyChanged("Q");
                    // Follows the same board, change and deferral rules as Gain, converting with
                    // ToUnitLong(2).
                    if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Default && _unitQ != _Q.ToUnitLong(2))
                    {
                        _unitQ = _Q.ToUnitLong(2);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                            // only a change meets this criteria and a change automatically uses the set command
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                                string.Format("jsd100.sys.parametric.q\t{0}\t{1}\t{2}",
                                ((int)_set).ToString(), _channel.ChannelIdCode, _unitQ.ToString())));
                    }
                }
            }
        }
        public double Freq
        {
            get { return _freq; }
            set
            {
                if (value != _freq)
                {
                    _freq = value;
                    RaisePropertyChanged("Freq");
                    // Reads through the Freq property, which returns the _freq just assigned, and
                    // converts with ToUnitLong(0).
                    if (_auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Default && _unitFreq != Freq.ToUnitLong(0))
                    {
                        _unitFreq = Freq.ToUnitLong(0);
                        if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                            // only a change meets this criteria and a change automatically uses the set command
                            JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                                string.Format("jsd100.sys.parametric.frequency\t{0}\t{1}\t{2}",
                                ((int)_set).ToString(), _channel.ChannelIdCode, _unitFreq.ToString())));
                    }
                }
            }
        }

        public bool Available
        {
            get { return _avail; }
            // Only stores the flag and notifies; nothing in this class checks it before talking to
            // the device.
            set
            {
                if (value != _avail)
                {
                    _avail = value;
                    RaisePropertyChanged("Available");
                }
            }
        }
    }
}
