using System;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One band of a channel's EQ set: the bass gain, the graphic bands from 40 Hz to 20 kHz, or
    /// the high band.
    /// </summary>
    [Serializable()]
    public class EQBand : BindableObject
    {
        /// <summary>
        /// The graphic bands run from _40 to _20K with the values 1 to 27; only the ends are
        /// named.
        /// </summary>
        public enum Bands
        {
            _Bass = 0,
            _40 = 1,
            _20K = 27,
            _HF = 28
        }

        private EQ _eq;
        private Bands _band;
        private double _value;
        private bool _bandEnable;

        public EQBand(EQ eq, Bands band)
        {
            _eq = eq;
            _band = band;
            _bandEnable = true;
        }

        /// <summary>
        /// The unit form the band is sent in: the high band's frequency in whole Hz, every other
        /// band's gain in tenths of a dB.
        /// </summary>
        internal long UnitValue
        {
            get { return _band == Bands._HF ? _value.ToUnitLong(0) : _value.ToUnitLong(1); }
        }

        /// <summary>
        /// Accepts 0 to 20000 Hz for the high band and -24 to 12 dB for the others. A reply that
        /// does not parse or lies outside is logged and the value kept; a good one is stored
        /// without being sent back.
        /// </summary>
        internal void GetValueResp(JSDCommand cmd)
        {
            long value;
            long min = _band == Bands._HF ? 0L : -2400L;
            long max = _band == Bands._HF ? 2000000L : 1200L;
            if (!long.TryParse(cmd.Result[0].Trim(), out value) || value < min || value > max)
            {
                JSDDataSource.Instance.LogSystemMessage(String.Format(Resources.ParseResultFailed,
                    cmd.Result[0], cmd.ToCommandString().TrimEnd('\r')));
                return;
            }
            _value = value.FromUnitLong();
            RaisePropertyChanged("Value");
        }

        public Bands Band
        {
            get { return _band; }
        }

        public double Value
        {
            get { return _value; }
            set
            {
                if (value != _value)
                {
                    _value = value;
                    _eq.SendBand(this);
                    RaisePropertyChanged("Value");
                }
            }
        }

        public bool BandEnable
        {
            get { return _bandEnable; }
            set
            {
                if (value != _bandEnable)
                {
                    _bandEnable = value;
                    RaisePropertyChanged("BandEnable");
                }
            }
        }
    }
}
