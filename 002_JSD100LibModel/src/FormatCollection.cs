/*
 * Keeps the unit's formats together with its four surround delays, and passes the auditorium and
 * the exchange and delta calls on to every format. ExchangeDeviceParams first handles each format,
 * then sends or queries each delay slot in turn, waiting for each reply before going on. The delay
 * setters store a value and send it at once unless unit updates are deferred or the unit is not
 * connected. The auditorium is not serialized, so AssignAuditorium has to run before any exchange
 * or setter uses its connection.
 */
using System;
using System.Collections.ObjectModel;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// The unit's input formats in Formats order, so index is the format value minus 1. It also
    /// holds the unit's four surround delays, which belong to no single format.
    /// </summary>
    [Serializable()]
    public class FormatCollection : ObservableCollection<Format>
    {
        [NonSerialized()]
        private Auditorium _auditorium;
        /// <summary>
        /// Surround delays 1 to 4 in ms, at index 0 to 3.
        /// </summary>
        private int[] _surroundDelays = new int[4];

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            foreach (Format format in this)
                format.AssignAuditorium(auditorium);
        }

        /// <summary>
        /// Exchanges every format, then the four surround delays.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            foreach (Format format in this)
                format.ExchangeDeviceParams(send);

            // Slots are 1-based in the command text and 0-based in the array, hence slot - 1.
            for (int slot = 1; slot <= _surroundDelays.Length; slot++)
            {
                string cmdstr = "jsd100.sys.surround_delay\t" + slot.ToString();
                if (send)
                    cmdstr += "\t" + ((double)_surroundDelays[slot - 1]).ToUnitLong(0).ToString();
                JSDCommand cmd = new JSDCommand(_auditorium.Connection, cmdstr);
                JSDDataSource.Instance.IOCP.DispatchJSDCommand(cmd);
                // The reply is parsed only for a query; a send's echo is discarded.
                if (cmd.WaitForResponse() && !send)
                    GetSurroundDelayResp(cmd, slot);
            }
        }

        internal void UpdateDelta(long delta)
        {
            foreach (Format format in this)
                format.UpdateDelta(delta);
        }

        private void GetSurroundDelayResp(JSDCommand cmd, int slot)
        {
            // Same range as the sync delay: 0 to 200 ms in unit form.
            long unitDelay;
            // 20000 in unit form is 200 ms.
            if (!long.TryParse(cmd.Result[0].Trim(), out unitDelay) || unitDelay < 0 || unitDelay > 20000)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                return;
            }
            // The cast drops the fraction: a reply of "1550" gives 15.5 and stores 15.
            _surroundDelays[slot - 1] = (int)unitDelay.FromUnitLong();
        }

        private void SetSurroundDelay(int slot, int delay)
        {
            if (delay != _surroundDelays[slot - 1])
            {
                _surroundDelays[slot - 1] = delay;
                // When deferred or offline the value is only stored, and the next
                // ExchangeDeviceParams(true) sends it.
                if (!_auditorium.Config.DeferUnitUpdate && _auditorium.Connection.Connected)
                {
                    JSDDataSource.Instance.IOCP.DispatchJSDCommand(new JSDCommand(_auditorium.Connection,
                        String.Format("jsd100.sys.surround_delay\t{0}\t{1}", slot,
                            ((double)delay).ToUnitLong(0))));
                }
            }
        }

        /// <summary>
        /// Write-only; the stored delays are read back only through the exchange.
        /// </summary>
        public int SurroundDelay_1
        {
            set { SetSurroundDelay(1, value); }
        }

        public int SurroundDelay_2
        {
            set { SetSurroundDelay(2, value); }
        }

        public int SurroundDelay_3
        {
            set { SetSurroundDelay(3, value); }
        }

        public int SurroundDelay_4
        {
            set { SetSurroundDelay(4, value); }
        }
    }
}
