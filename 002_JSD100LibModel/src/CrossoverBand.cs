using System;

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

        [NonSerialized()]
        private Auditorium _auditorium;
        private Channel.Channels _channel;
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
        private bool _bandActive;
        private bool _crossoverAvailable;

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

        public void ExchangeDeviceParams(bool send)
        {
            throw new NotImplementedException();
        }

        public void ExchangeLFEParams(bool send)
        {
            throw new NotImplementedException();
        }

        #region Properties

        public Crossover.Bands Band
        {
            get { return _band; }
        }

        public CrossoverCollection.CrossoverModes CrossoverMode
        {
            get { return _crossoverMode; }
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
            set
            {
                if (value != _channelGain)
                {
                    _channelGain = value;
                    RaisePropertyChanged("ChannelGain");
                }
            }
        }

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
            set
            {
                if (value != _hPFreq)
                {
                    _hPFreq = value;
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
                    RaisePropertyChanged("HEQFreq");
                }
            }
        }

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

        public double Delay
        {
            get { return _delay; }
            set
            {
                if (value != _delay)
                {
                    _delay = value;
                    RaisePropertyChanged("Delay");
                }
            }
        }

        public double PEQQ_1
        {
            get { return _pEQQ_1; }
            set
            {
                if (value != _pEQQ_1)
                {
                    _pEQQ_1 = value;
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
                    RaisePropertyChanged("PEQQ_3");
                }
            }
        }

        public double PEQGain_1
        {
            get { return _pEQGain_1; }
            set
            {
                if (value != _pEQGain_1)
                {
                    _pEQGain_1 = value;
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
                    RaisePropertyChanged("PEQGain_3");
                }
            }
        }

        public double SEQGain
        {
            get { return _sEQGain; }
            set
            {
                if (value != _sEQGain)
                {
                    _sEQGain = value;
                    RaisePropertyChanged("SEQGain");
                }
            }
        }

        public double HEQGain
        {
            get { return _hEQGain; }
            set
            {
                if (value != _hEQGain)
                {
                    _hEQGain = value;
                    RaisePropertyChanged("HEQGain");
                }
            }
        }

        #endregion
    }
}
