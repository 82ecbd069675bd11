using System;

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
