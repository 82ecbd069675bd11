/*
 * Holds one channel's high-pass crossover frequency and Q and keeps them in step with the unit
 * over the auditorium's connection. Setting HPFreq or HP_Q sends the new value at once, unless no
 * auditorium is assigned, unit updates are deferred or the connection is down.
 * ExchangeDeviceParams either pushes both values to the unit or reads both back into the
 * properties. AssignAuditorium must run before ExchangeDeviceParams, which uses the auditorium
 * without a null check.
 */
using System;
using JSD100Lib;

namespace JSD100Lib.Model
{
    [Serializable]
    public class CrossoverHighPass : BindableObject
    {
        /// <summary>
        /// Not serialized, so a deserialized instance has no auditorium until AssignAuditorium runs
        /// again. Until then, the property setters change only local state.
        /// </summary>
        [NonSerialized]
        private Auditorium _auditorium;
        private int _HPFreq;
        private double _HPQ;
        private bool _HPFilterAvailable;
        private bool _HPFilterEnable;
        private Channel.Channels _channel;

        /// <summary>
        /// LS and RS start at frequency 0 and other channels at 25, with Q at 0.707. The fields are
        /// set first, so the later property assignments raise a change only for HPFilterEnable, and
        /// only when crossoverAvail is true.
        /// </summary>
        public CrossoverHighPass(Channel.Channels channel, bool crossoverAvail)
        {
            _channel = channel;
            if (_channel == Channel.Channels.LS || _channel == Channel.Channels.RS)
                _HPFreq = 0;
            else
                _HPFreq = 25;
            _HPQ = 0.707;
            _HPFilterAvailable = true;
            _HPFilterEnable = false;
            this.HPFilterAvailable = true;
            this.HPFilterEnable = crossoverAvail;
        }
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }
        public void ExchangeDeviceParams(bool send)
        {
            // LS and RS always carry frequency 0 and exchange nothing else with the unit. The
            // assignment sends 0 only if the stored value differed.
            if (_channel == Channel.Channels.LS || _channel == Channel.Channels.RS)
            {
                HPFreq = 0;
            }
            else
            {
                // Other channels exchange values with the unit only when it has an Analog8,
                // Analog16 or AES_EBU output board.
                if (_auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Analog8 &&
                _auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.Analog16 &&
                _auditorium.UnitControl.OutputBoard != UnitControl.OutputBoards.AES_EBU)
                    return;

                // The channel's enum value minus one indexes ChannelsCol to find the id code used
                // in the tab-separated command.
                string command, code = _auditorium.Config.ChannelsCol[(int)_channel - 1].ChannelIdCode;
                command = "jsd100.sys.xofilter\t" + code + "\t16\tf";
                // With send, the scaled value is appended. Without it, the bare command asks the
                // unit for its current value.
                if (send)
                {
                    command += "\t" + ((double)_HPFreq).ToUnitLong(2).ToString();
                }
                JSDCommand jsdcommand = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
                // Replies are parsed only in read mode and only when exactly one field came back.
                // In send mode the wait still runs before the Q command is dispatched.
                if (jsdcommand.WaitForResponse() && !send && jsdcommand.Result.Count == 1)
                {
                    long i;
                    if (!(long.TryParse(jsdcommand.Result[0].Trim(), out i)))
                        JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, jsdcommand.Result[0], jsdcommand.ToCommandString().TrimEnd('\r')));
                    else
                    {
                        // Assigning through the property also sends the read value back to the
                        // unit if it differs from the stored one and updates aren't deferred.
                        HPFreq = (int)i.FromUnitLong();
                        RaisePropertyChanged("HPFreq");
                    }
                }
                command = "jsd100.sys.xofilter\t" + code + "\t16\tq";
                if (send)
                {
                    command += "\t" + _HPQ.ToUnitLong(2).ToString();
                }
                jsdcommand = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
                if (jsdcommand.WaitForResponse() && !send && jsdcommand.Result.Count == 1)
                {
                    int i;
                    if (!(int.TryParse(jsdcommand.Result[0].Trim(), out i)))
                        JSDDataSource.Instance.LogSystemMessage(string.Format(Properties.Resources.ParseResultFailed, jsdcommand.Result[0], jsdcommand.ToCommandString().TrimEnd('\r')));
                    else
                    {
                        // A reply below 70 resets Q to 0.707, and FixHPQ writes it to the unit
                        // even when the setter saw no change. After that, 100 gives Q 1, 200 gives
                        // Q 2, and any other reply, such as 150, gives 0.707.
                        if (i < 70)
                        {
                            HP_Q = 0.707;
                            FixHPQ();
                        }
                        if (i == 100)
                            HP_Q = 1;
                        else if (i == 200)
                            HP_Q = 2;
                        else
                            HP_Q = 0.707;

                        RaisePropertyChanged("HP_Q");
                    }
                }
            }
        }
        /// <summary>
        /// Dispatches the frequency without waiting for a reply. Nothing is sent when no auditorium
        /// is assigned, unit updates are deferred or the connection is down.
        /// </summary>
        private void SendHPFreq()
        {
            if (_auditorium == null)
            {
                return;
            }

            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                string command;
                double val = _HPFreq;
                long i = val.ToUnitLong(2);
                string code = _auditorium.Config.ChannelsCol[(int)_channel - 1].ChannelIdCode;
                command = "jsd100.sys.xofilter\t" + code + "\t16\tf\t" + i.ToString();
                JSDCommand jsdcommand = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
            }
        }
        /// <summary>
        /// Follows the same rules as SendHPFreq, for the Q value.
        /// </summary>
        private void SendHPQ()
        {
            if (_auditorium == null)
            {
                return;
            }

            if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
            {
                string command;
                long x = _HPQ.ToUnitLong(2);
                string code = _auditorium.Config.ChannelsCol[(int)_channel - 1].ChannelIdCode;
                command = "jsd100.sys.xofilter\t" + code + "\t16\tq\t" + x.ToString();
                JSDCommand jsdcommand = new JSDCommand(_auditorium.Connection, command);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
            }
        }

        /// <summary>
        /// Unlike SendHPQ, this sends regardless of DeferUnitUpdate and the connection state, and
        /// it needs an assigned auditorium.
        /// </summary>
        private void FixHPQ()
        {
            string command;
            long x = _HPQ.ToUnitLong(2);
            string code = _auditorium.Config.ChannelsCol[(int)_channel - 1].ChannelIdCode;
            command = "jsd100.sys.xofilter\t" + code + "\t16\tq\t" + x.ToString();
            JSDCommand jsdcommand = new JSDCommand(_auditorium.Connection, command);
            JSDDataSource.Instance.IOCP.DispatchJSDCommand(jsdcommand);
        }
        #region Properties

        /// <summary>
        /// Only stores the value and notifies; no command reaches the unit.
        /// </summary>
        public bool HPFilterAvailable
        {
            get { return _HPFilterAvailable; }
            set
            {
                if (value != _HPFilterAvailable)
                {
                    _HPFilterAvailable = value;
                    RaisePropertyChanged("HPFilterAvailable");
                }
            }
        }
        public bool HPFilterEnable
        {
            get { return _HPFilterEnable; }
            set
            {
                if (value != _HPFilterEnable)
                {
                    _HPFilterEnable = value;
                    RaisePropertyChanged("HPFilterEnable");
                }
            }
        }
        /// <summary>
        /// Acts only on a change, and the unit is updated before listeners are notified.
        /// </summary>
        public int HPFreq
        {
            get { return _HPFreq; }
            set
            {
                if (value != _HPFreq)
                {
                    _HPFreq = value;
                    SendHPFreq();
                    RaisePropertyChanged("HPFreq");
                }
            }
        }
        public double HP_Q
        {
            get { return _HPQ; }
            set
            {
                if (value != _HPQ)
                {
                    _HPQ = value;
                    SendHPQ();
                    RaisePropertyChanged("HP_Q");
                }
            }
        }
        #endregion
    }
}
