using System;
using System.Collections.ObjectModel;

namespace JSD100Lib.Model
{
    /// <summary>
    /// One EQ set of one channel: its bands, the channel's output trim for the set and, used on
    /// the LFE channel only, a parametric EQ.
    /// </summary>
    [Serializable()]
    public class EQ : BindableObject
    {
        public enum EQSetType
        {
            EQSet1 = 0,
            EQSet2,
            EQSet3,
            EQSet4
        }

        [NonSerialized()]
        private Auditorium _auditorium;
        private EQSetType _set;
        private Channel _channel;
        private ObservableCollection<EQBand> _bands;
        private double _gain;
        private ParametricEQ _lfeParametric;

        /// <summary>
        /// Bands are added in Bands order, so a band's value is its index.
        /// </summary>
        public EQ(EQSetType set, Channel channel)
        {
            _set = set;
            _channel = channel;
            _bands = new ObservableCollection<EQBand>();
            for (EQBand.Bands band = EQBand.Bands._Bass; band <= EQBand.Bands._HF; band++)
            {
                _bands.Add(new EQBand(this, band));
            }
            _lfeParametric = new ParametricEQ(set, channel);
        }

        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
        }

        public void ExchangeDeviceParams(bool send)
        {
            throw new NotImplementedException();
        }

        public void BandsEnable()
        {
            throw new NotImplementedException();
        }

        internal void UpdateDelta(long delta)
        {
            throw new NotImplementedException();
        }

        public ObservableCollection<EQBand> Bands
        {
            get { return _bands; }
        }

        /// <summary>
        /// The channel's output trim for this set in dB; Channel sends it.
        /// </summary>
        public double Gain
        {
            get { return _gain; }
            set
            {
                if (value != _gain)
                {
                    _gain = value;
                    RaisePropertyChanged("Gain");
                }
            }
        }

        public ParametricEQ LFEParametric
        {
            get { return _lfeParametric; }
        }

        public EQSetType Set
        {
            get { return _set; }
        }
    }
}
