/*
 * Holds one output channel's crossover: four CrossoverBand objects indexed by the Bands enum, plus
 * one CrossoverHighPass, all built for the same channel. The constructor creates the bands in enum
 * order and then loads per-channel default frequencies, EQ points and gains. CrossoverMode
 * switches bands and filter sections on or off. It decides from the channel kind, the requested
 * mode and, once an Auditorium has been attached through AssignAuditorium, that auditorium's
 * output board and channel configuration. ChannelGain is copied to every band, and the two
 * exchange methods pass their send flag down to the bands and the high-pass.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;


namespace JSD100Lib.Model
{
    [Serializable()]
    public class Crossover : BindableObject
    {
        /// <summary>
        /// Values double as indexes into _bands. numBands (4) is the band count and the loop bound
        /// rather than a real band, so every loop here runs Low, Mid, High, Ex.
        /// </summary>
        public enum Bands
        {
            Low = 0,
            Mid = 1,
            High = 2,
            Ex = 3,
            numBands = 4
        }

        private CrossoverHighPass _HighPass;
        private ObservableCollection<CrossoverBand> _bands;
        /// <summary>
        /// _channelXoverAvail is fixed at construction and gates all of CrossoverMode.
        /// _crossoverAvail starts equal to it but is changed later through CrossoverAvailable.
        /// </summary>
        private bool _channelXoverAvail;
        private bool _crossoverAvail;
        private double _chGain;
        /// <summary>
        /// _YMIN and _auditorium are NonSerialized, so after deserialization they hold 0 and null
        /// until AssignAuditorium or an exchange method sets them again.
        /// </summary>
        [NonSerialized]
        private double _YMIN;
        /// <summary>
        /// The channel selects both the defaults in setDefaultSettings and the branches taken in
        /// CrossoverMode and VisibleState.
        /// </summary>
        private Channel.Channels _channel;
        [NonSerialized]
        private Auditorium _auditorium;

        #region Constructors

        /// <summary>
        /// Bands are added in enum order, so index 0..3 equals Low, Mid, High, Ex. LowBand,
        /// MidBand, setDefaultSettings and CrossoverMode all rely on that order.
        /// </summary>
        public Crossover(Channel.Channels channel, bool crossoverAvail)
        {
            _channel = channel;
            _channelXoverAvail = _crossoverAvail = crossoverAvail;
            _bands = new ObservableCollection<CrossoverBand>();

            for (Crossover.Bands band = Crossover.Bands.Low; band < Crossover.Bands.numBands; band++)
            {
                CrossoverBand newBand = new CrossoverBand(channel, band, crossoverAvail);
                _bands.Add(newBand);
            }

            _HighPass = new CrossoverHighPass(channel, crossoverAvail);
            _YMIN = -60;
            // Called last because it writes into every band and the high-pass, which must already
            // exist.
            setDefaultSettings();
        }
        /// <summary>
        /// Writes factory values by band index. Surround channels LS and RS give Low a 20 Hz to 20
        /// kHz range, LFE only sets Mid's low-pass to 20 kHz, and every other channel splits Low at
        /// 200 Hz and Mid at 1600 Hz. The assignments outside the two channel branches apply to all
        /// channels.
        /// </summary>
        private void setDefaultSettings()
        {
            CrossoverBand low = this._bands[0];
            CrossoverBand mid = this._bands[1];
            CrossoverBand high = this._bands[2];
            CrossoverBand ex = this._bands[3];
            this._HighPass.HPFreq = 25;    //Default HP frequency
            this._HighPass.HP_Q =  0.707;    //Default HP Q
            if( _channel == Channel.Channels.LS || _channel == Channel.Channels.RS )
            {
                low.HPFreq = 20;            //{20Hz}
                low.LPFreq = 20000;            // {20,000Hz}
            } 
            else if( _channel == Channel.Channels.LFE )
            {
                mid.LPFreq = 20000;            // {20,000Hz}
            }
            else
            {
                low.LPFreq = 200;             // {200Hz}
                mid.LPFreq = 1600;             // {1600Hz}
            }
            // From here the Low and Mid settings are the same for every channel.
            low.Gain = 0;
            low.Delay = 0;
            low.PEQFreq_1 =60;           //{60Hz}
            low.PEQQ_1 =  2;             //{2}
            low.PEQGain_1 = 0;

            mid.HPFreq = 316;             // {316Hz}
            mid.Gain = 0;
            mid.Delay = 0;
            mid.PEQFreq_1 =  800;         // {800Hz}
            mid.PEQQ_1 = 1;               //{1}
            mid.PEQGain_1 = 0;
            mid.PEQFreq_2 = 800;          // {800Hz}
            mid.PEQQ_2 = 1;               // {1}
            mid.PEQGain_2 = 0;

            // Second channel split: surrounds open the Ex band to the full range, and other
            // channels set High's filter frequencies instead. High's shelf and parametric values
            // below are then applied to every channel.
            if( _channel == Channel.Channels.LS || _channel == Channel.Channels.RS )
            {
                ex.HPFreq = 20;            //{20Hz}
                ex.LPFreq = 20000;            // {20,000Hz}
            }
            else
            {
                high.HPFreq = 2500;           // {2500Hz}
                high.LPFreq = 1600;           // {1600Hz}
            }
            high.Gain = 0;
            high.Delay = 0;
            high.SEQFreq = 10000;         // {10,000Hz}
            high.HEQFreq = 10000;         // {10,000Hz}
            high.SEQGain = 0;
            high.HEQGain = 0;
            high.PEQFreq_1 =  3000;       // {3000Hz}
            high.PEQQ_1 =  1;             // {1}
            high.PEQGain_1 = 0;
            high.PEQFreq_2 =  3000;       // {3000Hz}
            high.PEQQ_2 =  0;             // {0}
            high.PEQGain_2 = 0;
            high.PEQFreq_3 =  3000;       // {3000Hz}
            high.PEQQ_3 =  1;             // {1}
            high.PEQGain_3 = 0;
            ex.Gain = 0;
            ex.Delay = 0;
            ex.PEQFreq_1	=	60;	        //{60Hz}
            ex.PEQQ_1	=	2;	            //{2}
            ex.PEQGain_1	=	0;
            // Goes through the setter, so the gain reaches all four bands only when it differs
            // from the value already stored.
            this.ChannelGain = 0;
        }
        /// <summary>
        /// Resets the graph floor to -60 through the YMIN setter, which raises a change only if the
        /// value differs. It then hands send to each band in collection order and finally to the
        /// high-pass; what send does is decided by those callees.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            YMIN = -60;
            foreach (CrossoverBand band in this.BandCol)
            {
                band.ExchangeDeviceParams(send);
            }
            this._HighPass.ExchangeDeviceParams(send);
        }
        /// <summary>
        /// LFE variant: only the Low band (index 0) takes part, and Mid, High, Ex and the high-pass
        /// are not touched.
        /// </summary>
        public void ExchangeLFEParams(bool send)
        {
            YMIN = -60;
            _bands[0].ExchangeLFEParams(send);
        }
        #endregion

        #region Crossover Management

        /// <summary>
        /// Returns the live collection. The fixed indexes 0..3 used throughout this class assume it
        /// keeps exactly four bands in enum order.
        /// </summary>
        public ObservableCollection<CrossoverBand> BandCol
        {
            get
            {
                return _bands;
            }
        }

        /// <summary>
        /// Stores the auditorium and passes it to each band and to the high-pass. CrossoverMode and
        /// VisibleState read the output board and channel configuration through it.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            this._auditorium = auditorium;
            for (Crossover.Bands band = Crossover.Bands.Low; band < Crossover.Bands.numBands; band++)
            {
                this._bands[(int)band].AssignAuditorium(_auditorium);
            }
            _HighPass.AssignAuditorium(_auditorium);
            // Sets the field directly, restoring the floor lost to NonSerialized without raising a
            // YMIN change.
            this._YMIN = -60;

        }


        // Activate or de-activate all bands.
        private void SetBandsAvailability(bool Avail)
        {
            // Only the per-band flag is set here; the crossover's own CrossoverAvailable is set
            // separately by each caller.
            for (Crossover.Bands band = Crossover.Bands.Low; band < Crossover.Bands.numBands; band++)
            {
                _bands[(int)band].CrossoverAvailable = Avail;
            }
        }

        /// <summary>
        /// With no crossover on this channel, only the Ex band is deactivated. Otherwise surround
        /// and main channels take the first branch and LFE takes its own branch. Modes other than
        /// Triamp and Biamp skip the per-band mode assignment in the first branch and are handled
        /// only by the NoXover step.
        /// </summary>
        public void CrossoverMode(CrossoverCollection.CrossoverModes mode)
        {
            if (_channelXoverAvail)
            {
                if (_channel != Channel.Channels.LFE)
                {
                    // Surrounds run the Ex band with the high-pass off. Other channels deactivate
                    // Ex and keep the high-pass on unless mode is NoXover.
                    if (this._channel == Channel.Channels.LS || this._channel == Channel.Channels.RS)
                    {
                        this._bands[3].BandActive = true;     // Process as 'full-range'
                        _HighPass.HPFilterEnable = false;     // Disable HP filter.
                    }
                    else
                    {
                        this._bands[3].BandActive = false;    // Process as 'full-range'
                        if (mode == CrossoverCollection.CrossoverModes.NoXover)
                            _HighPass.HPFilterEnable = false;  // Disable HP filter.
                        else
                            _HighPass.HPFilterEnable = true;
                    }

                    // Triamp and Biamp flip the same three switches to opposite values, so
                    // changing between them fully reverses Mid, low EQ#2 and high EQ#3.
                    if (mode == CrossoverCollection.CrossoverModes.Triamp)
                    {
                        this._bands[1].BandActive = true;     // PROCESS ALL THREE BANDS
                        this._bands[0].ParametricEnable_2 = false;		          // Deactivate low EQ#2
                        this._bands[2].ParametricEnable_3 = false;		          // Deactivate high EQ#3

                        foreach (CrossoverBand band in this.BandCol)
                        {
                            band.CrossoverMode = CrossoverCollection.CrossoverModes.Triamp;
                        }

                    }
                    else if (mode == CrossoverCollection.CrossoverModes.Biamp)
                    {
                        this._bands[1].BandActive = false;       // NO MID-BAND ON BI-AMP.  IGNORE IT.
                        this._bands[0].ParametricEnable_2 = true;		          // Activate low EQ#2
                        this._bands[2].ParametricEnable_3 = true;		          // Activate high EQ#3

                        foreach (CrossoverBand band in this.BandCol)
                        {
                            band.CrossoverMode = CrossoverCollection.CrossoverModes.Biamp;
                        }
                    }

                    // For surrounds every filter and EQ switch on every band is turned off, and
                    // mode may be replaced by NoXover. Only the local copy changes, and only the
                    // availability step below reads it. With an AES_EBU board, only the four
                    // triamp configurations keep the requested mode. Any other board forces
                    // NoXover, and without an auditorium the requested mode is kept.
                    if (this._channel == Channel.Channels.LS || this._channel == Channel.Channels.RS)
                    {
                        // LS & RS only use Low and Ex bands.
                        this._bands[1].BandActive = false;       // NO MID-BAND ON SURROUNDS

                        foreach (CrossoverBand band in this.BandCol)
                        {
                            band.ParametricEnable_0 = false;		// Deactivate Parametric#0
                            band.ParametricEnable_1 = false;		// Deactivate Parametric#1
                            band.ParametricEnable_2 = false;		// Deactivate Parametric#2
                            band.ParametricEnable_3 = false;		// Deactivate Parametric#3
                            band.HEQFreqEnable = false;	// Deactivate HFEQ
                            band.SEQFreqEnable = false;	// Deactivate SFEQ
                            band.LPFreqEnable = false;	// Deactivate LP
                            band.HPFreqEnable = false;	// Deactivate HP
                        }
                        if (this._auditorium != null)
                        {
                            if (this._auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU)
                            {
                                if ((_auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls5_1Triamp)
                                    && (this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls7_1TriampEx)
                                    && (this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls7_1TriampStage)
                                    && (this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls13_1Triamp))
                                    mode = CrossoverCollection.CrossoverModes.NoXover;
                            }
                            else
                            {
                                mode = CrossoverCollection.CrossoverModes.NoXover;            // On Analog mode, LS & RS Crossovers are Not Avail.
                            }
                        }
                    }
                    
                    // Availability follows the final mode. NoXover marks every band and the
                    // crossover unavailable and puts each band into NoXover. Any other mode marks
                    // them available without setting each band's mode again.
                    if (mode == CrossoverCollection.CrossoverModes.NoXover)
                    {
                        this.SetBandsAvailability(false);
                        this.CrossoverAvailable = false;

                        foreach (CrossoverBand band in this.BandCol)
                        {
                            band.CrossoverMode = CrossoverCollection.CrossoverModes.NoXover;
                        }
                    }
                    else
                    {
                        this.SetBandsAvailability(true);
                        this.CrossoverAvailable = true;
                    }

                }
                else    // This channel is LFE Output: process LP filter through low parametric EQ#1
                {
                    // LFE: with an auditorium, Low is always active. On AES_EBU, Mid and High are
                    // active only for configurations outside the seven listed, and Ex only for
                    // Chnls13_1Triamp; for example, AES_EBU with Chnls13_1Triamp activates all
                    // four bands. On Analog16, non-Ex bands are active only in NoXover with 5.1,
                    // Stage, Ex or 13.1. Any other board leaves the non-Low bands off.
                    foreach (CrossoverBand band in this.BandCol)
                    {
                        if (this._auditorium != null)
                        {

                            // Enable the Low band to get the Range Test for all known Configurations.
                            if (band.Band == Crossover.Bands.Low)
                            {
                                band.BandActive = true;
                            }
                            else if (this._auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.AES_EBU)
                            {
                                if (this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls5_1 &&
                                    this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls5_1Biamp &&
                                    this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls5_1Triamp &&
                                    this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Ex &&
                                     this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Stage &&
                                     this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls7_1BiampEx &&   
                                    this._auditorium.Config.ChannelConfig != Config.ChannelConfiguration.Chnls7_1TriampEx)
                                {
                                    if (band.Band == Crossover.Bands.Mid ||
                                        band.Band == Crossover.Bands.High)
                                        band.BandActive = true;
                                    else if (this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1Triamp)
                                        band.BandActive = true;
                                    else
                                        band.BandActive = false;
                                }
                                else
                                {
                                    band.BandActive = false;
                                }

                            }
                            else if (this._auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Analog16)
                            {

                                if (band.Band != Crossover.Bands.Ex)
                                {
                                    // && binds tighter than ||, so each line is one
                                    // configuration-and-NoXover pair.
                                    if (this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls5_1 && mode == CrossoverCollection.CrossoverModes.NoXover
                                        || this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Stage && mode == CrossoverCollection.CrossoverModes.NoXover
                                        || this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Ex && mode == CrossoverCollection.CrossoverModes.NoXover
                                        || this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1 && mode == CrossoverCollection.CrossoverModes.NoXover)
                                    {
                                        band.BandActive = true;
                                    }
                                    else
                                    {
                                        band.BandActive = false;
                                    }
                                }
                                else
                                {
                                    band.BandActive = false;
                                }
                            }
                            else
                            {
                                band.BandActive = false;
                            }

                        }
                        else
                        {
                            // This is a preset file without an auditorium.
                            // Activate all bands for all configurations for future use.
                            band.BandActive = true;
                        }
                        // High pass, parametric and EQs settings not used for LFE
                        band.HPFreqEnable = false;
                        band.LPFreqEnable = false;
                        // ParametricEnable_0 is not switched here, unlike the other parametric
                        // sections.
                        band.ParametricEnable_1 = false;
                        band.ParametricEnable_2 = false;
                        band.ParametricEnable_3 = false;
                        band.SEQFreqEnable = false;
                        band.HEQFreqEnable = false;
                    }

                    // LFE availability depends only on the board. The enum's default value or
                    // Iosono makes it unavailable, and any other board, or no auditorium at all,
                    // makes it available.
                    if (this._auditorium != null)
                    {
                        if ((_auditorium.UnitControl.OutputBoard == default(UnitControl.OutputBoards) ||
                             _auditorium.UnitControl.OutputBoard == UnitControl.OutputBoards.Iosono))
                        {
                            this.SetBandsAvailability(false);
                            this.CrossoverAvailable = false;
                        }
                        else
                        {
                            this.SetBandsAvailability(true);
                            this.CrossoverAvailable = true;
                        }
                    }
                    else
                    {
                        this.SetBandsAvailability(true);
                        this.CrossoverAvailable = true;
                    }
                }
            }
            else
            {
                // Channel without a crossover: only Ex is deactivated, and neither availability
                // flag changes.
                this._bands[3].BandActive = false;    // Process as 'full-range'
            }

        }

        public Auditorium Auditorium
        {
            get
            {
                return this._auditorium;
            }
        }
        public Channel.Channels ChannelName
        {
            get
            {
                return this._channel;
            }
            set
            {
                this._channel = value;
            }
        }
        /// <summary>
        /// The setter copies a changed value to all four bands by index; an equal value is ignored
        /// and not propagated.
        /// </summary>
        public double ChannelGain
        {
            get
            {
                return this._chGain;
            }
            set
            {
                if (value != this._chGain)
                {
                    _chGain = value;
                    _bands[0].ChannelGain = this._chGain;
                    _bands[1].ChannelGain = this._chGain;
                    _bands[2].ChannelGain = this._chGain;
                    _bands[3].ChannelGain = this._chGain;
                }
            }
        }

        /// <summary>
        /// Raises a change notification only on an actual change. Band availability is set
        /// separately through SetBandsAvailability.
        /// </summary>
        public bool CrossoverAvailable
        {
            get
            {
                return _crossoverAvail;
            }
            set
            {
                if (value != this._crossoverAvail)
                {
                    _crossoverAvail = value;
                    RaisePropertyChanged("CrossoverAvailable");
                }
            }
        }

        /// <summary>
        /// LFE, LS and RS are always collapsed. LC and RC are visible only in the two stage and two
        /// 13.1 configurations, which reads _auditorium, so an auditorium must be assigned before
        /// this is read for those channels. Other channels are visible exactly when the channel has
        /// a crossover.
        /// </summary>
        public Visibility VisibleState
        {
            get
            {
                if (this._channel == Channel.Channels.LFE
                    || this._channel == Channel.Channels.LS
                    || this._channel == Channel.Channels.RS)
                    return Visibility.Collapsed;
                else if (this._channel == Channel.Channels.LC ||
                         this._channel == Channel.Channels.RC)
                {
                    if (this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1BiampStage
                     || this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls7_1TriampStage
                     || this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1Biamp
                     || this._auditorium.Config.ChannelConfig == Config.ChannelConfiguration.Chnls13_1Triamp)
                        return Visibility.Visible;
                    else
                        return Visibility.Collapsed;
                }
                else if (!this._channelXoverAvail)
                    return Visibility.Collapsed;
                
                return Visibility.Visible;

            }
        }

        public CrossoverBand LowBand
        {
            get
            {
                return this._bands[0];
            }
        }
        public CrossoverBand MidBand
        {
            get
            {
                return this._bands[1];
            }
        }
        public CrossoverBand HighBand
        {
            get
            {
                return this._bands[2];
            }
        }
        public CrossoverBand ExBand
        {
            get
            {
                return this._bands[3];
            }
        }
        public CrossoverHighPass HighPassFilter
        {
            get
            {
                return this._HighPass;
             }
        }

        /// <summary>
        /// Compares and stores only the integer part; (int) truncates toward zero. Setting -60.7
        /// while the field is -60 changes nothing, and setting -61.9 stores -61 and raises YMIN.
        /// </summary>
        public double YMIN
        {
            get
            {
                return this._YMIN;
            }
            set
            {
                int maxx = (int)this._YMIN;
                int valuex = (int)value;

                if (maxx != valuex)
                {
                    this._YMIN = valuex;
                    RaisePropertyChanged("YMIN");
                }
            }
        }
        
        #endregion
    }
}
