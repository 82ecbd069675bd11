/*
 * Holds the per-channel Crossover objects of an auditorium configuration and applies
 * collection-wide operations to them: attaching the auditorium, exchanging parameters with the
 * device, switching crossover mode and loading speaker library files. SpeakerLibReadFile reads an
 * INI-style file, checks its band count against the current mode, and copies the values into the
 * matching channel's crossover and bands; a mismatch is logged and shown as a warning box. The
 * loaders reach crossovers through _auditorium.Config.CrossoverCol, so AssignAuditorium must have
 * run first. Both fields are excluded from serialization, so the auditorium has to be assigned
 * again after deserialization.
 */
using System;
using System.Windows;
using System.Collections.ObjectModel;
using JSD100Lib.Properties;

namespace JSD100Lib.Model
{
    [Serializable()]
    public class CrossoverCollection : ObservableCollection<Crossover>
    {
        [NonSerialized()]
        private Auditorium _auditorium;
        /// <summary>
        /// Writing this public field directly skips the per-crossover propagation done by the
        /// CrossoverMode setter.
        /// </summary>
        [NonSerialized()]
        public CrossoverModes _crossoverMode;

        public enum CrossoverModes { NoXover, Biamp, Triamp };

        public CrossoverCollection()
        {
            _crossoverMode = CrossoverModes.NoXover;
        }

        /// <summary>
        /// Crossovers added after this call are not given the auditorium unless it is called again.
        /// </summary>
        internal void AssignAuditorium(Auditorium auditorium)
        {
            _auditorium = auditorium;
            foreach (Crossover crossover in this)
                crossover.AssignAuditorium(_auditorium);
        }

        /// <summary>
        /// Crossovers whose CrossoverAvailable is false take no part in the exchange.
        /// </summary>
        public void ExchangeDeviceParams(bool send)
        {
            foreach (Crossover crossover in this)
            {
                if (crossover.CrossoverAvailable)
                    crossover.ExchangeDeviceParams(send);
            }
        }

        public CrossoverModes CrossoverMode
        {
            get { return _crossoverMode; }
            // Stores the mode and pushes it to every crossover; there is no change check and no
            // property-changed notification.
            set {
                _crossoverMode = value;
                foreach (Crossover crossover in this)
                    crossover.CrossoverMode(_crossoverMode);
            }
        }

        /// <summary>
        /// A file loads only when its band count fits the current mode: 2 bands in Biamp or 3 bands
        /// in Triamp. A 3-band file in Biamp mode, or any file in NoXover mode, falls through to
        /// the log entry and warning box, and nothing is changed.
        /// </summary>
        public void SpeakerLibReadFile(string fname, Channel.Channels channel)
        {
            IniParser spkrFile = new IniParser(fname);
            int numBands;
            numBands = spkrFile.GetIntSetting("Model", "Bands");

            if (numBands == 2 && _crossoverMode == CrossoverModes.Biamp)
            {
                LoadBiampSpeaker(spkrFile, channel);
                return;
            }

            if (numBands == 3 && _crossoverMode == CrossoverModes.Triamp)
            {
                LoadTriampSpeaker(spkrFile, channel);
                return;
            }

            JSDDataSource.Instance.LogSystemMessage(Resources.SpeakerLibraryBandError);
            MessageBox.Show(Resources.PromptLibraryFileTypeError, Resources.Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        private void LoadBiampSpeaker(IniParser spkrFile, Channel.Channels channel)
        {
            int crossNdx;
            Crossover chanCross;
            CrossoverBand lowBand, highBand;
            string section;


            // For example, a channel value of 1 reads CrossoverCol[0], so the collection's order
            // must follow the channel numbering.
            crossNdx = (int)channel - 1; //channel is 1 based
            // Reads through the auditorium's configuration, so _auditorium must already be
            // assigned.
            chanCross = _auditorium.Config.CrossoverCol[crossNdx];

            lowBand = _auditorium.Config.CrossoverCol[crossNdx].BandCol[CrossoverBand.BandType.LowBand];
            highBand = _auditorium.Config.CrossoverCol[crossNdx].BandCol[CrossoverBand.BandType.HighBand];
                
            // Section and key names must match the file exactly. The high-pass filter values go to
            // the crossover itself, the rest to its bands.
            section = "HP Filter";
            chanCross.HighPassFilter.HPFreq = spkrFile.GetIntSetting(section, "HPF");
            chanCross.HighPassFilter.HP_Q = (double)spkrFile.GetDoubleSetting(section, "HPQ");

            // In a 2-band file the low band carries a low-pass frequency, gain, delay and two PEQ
            // sets.
            section = "Low Band";
            lowBand.LPFreq = spkrFile.GetIntSetting(section, "LPFreq");
            lowBand.Gain = (double)spkrFile.GetDoubleSetting(section, "Gain");
            lowBand.Delay = (double)spkrFile.GetDoubleSetting(section, "Delay");
            lowBand.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            lowBand.PEQQ_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Q");
            lowBand.PEQGain_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            lowBand.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            lowBand.PEQQ_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Q");
            lowBand.PEQGain_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Gain");

            // The high band carries a high-pass frequency, gain, delay, three PEQ sets, and the
            // SEQ and HEQ frequency and gain pairs.
            section = "High Band";
            highBand.HPFreq = spkrFile.GetIntSetting(section, "HPFreq");
            highBand.Gain = (double)spkrFile.GetDoubleSetting(section, "Gain");
            highBand.Delay = (double)spkrFile.GetDoubleSetting(section, "Delay");
            highBand.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            highBand.PEQQ_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Q");
            highBand.PEQGain_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            highBand.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            highBand.PEQQ_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Q");
            highBand.PEQGain_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Gain");
            highBand.PEQFreq_3 = spkrFile.GetIntSetting(section, "PEQ3Freq");
            highBand.PEQQ_3 = (double)spkrFile.GetDoubleSetting(section, "PEQ3Q");
            highBand.PEQGain_3 = (double)spkrFile.GetDoubleSetting(section, "PEQ3Gain");
            highBand.SEQFreq = spkrFile.GetIntSetting(section, "SEQFreq");
            highBand.SEQGain = (double)spkrFile.GetDoubleSetting(section, "SEQGain");
            highBand.HEQFreq = spkrFile.GetIntSetting(section, "HEQFreq");
            highBand.HEQGain = (double)spkrFile.GetDoubleSetting(section, "HEQGain");
        }

        /// <summary>
        /// Same layout as the biamp loader with a mid band added, which carries both high-pass and
        /// low-pass frequencies and two PEQ sets. In this layout the low band keeps only one PEQ
        /// set, and the high band reads the same keys as in the biamp file.
        /// </summary>
        private void LoadTriampSpeaker(IniParser spkrFile, Channel.Channels channel)
        {
            int crossNdx;
            Crossover crossover;
            CrossoverBand lowBand, midBand, highBand;
            string section;


            crossNdx = (int)channel - 1; //channel is 1 based

            crossover = _auditorium.Config.CrossoverCol[crossNdx];
            lowBand = _auditorium.Config.CrossoverCol[crossNdx].BandCol[CrossoverBand.BandType.LowBand];
            midBand = _auditorium.Config.CrossoverCol[crossNdx].BandCol[CrossoverBand.BandType.MidBand];
            highBand = _auditorium.Config.CrossoverCol[crossNdx].BandCol[CrossoverBand.BandType.HighBand];

            section = "HP Filter";
            crossover.HighPassFilter.HPFreq = spkrFile.GetIntSetting(section, "HPF");
            crossover.HighPassFilter.HP_Q = (double)spkrFile.GetDoubleSetting(section, "HPQ");

            section = "Low Band";
            lowBand.LPFreq = spkrFile.GetIntSetting(section, "LPFreq");
            lowBand.Gain = (double)spkrFile.GetDoubleSetting(section, "Gain");
            lowBand.Delay = (double)spkrFile.GetDoubleSetting(section, "Delay");
            lowBand.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            lowBand.PEQQ_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Q");
            lowBand.PEQGain_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Gain");

            section = "Mid Band";
            midBand.HPFreq = spkrFile.GetIntSetting(section, "HPFreq");
            midBand.LPFreq = spkrFile.GetIntSetting(section, "LPFreq");
            midBand.Gain = (double)spkrFile.GetDoubleSetting(section, "Gain");
            midBand.Delay = (double)spkrFile.GetDoubleSetting(section, "Delay");
            midBand.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            midBand.PEQQ_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Q");
            midBand.PEQGain_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            midBand.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            midBand.PEQQ_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Q");
            midBand.PEQGain_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Gain");

            section = "High Band";
            highBand.HPFreq = spkrFile.GetIntSetting(section, "HPFreq");
            highBand.Gain = (double)spkrFile.GetDoubleSetting(section, "Gain");
            highBand.Delay = (double)spkrFile.GetDoubleSetting(section, "Delay");
            highBand.PEQFreq_1 = spkrFile.GetIntSetting(section, "PEQ1Freq");
            highBand.PEQQ_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Q");
            highBand.PEQGain_1 = (double)spkrFile.GetDoubleSetting(section, "PEQ1Gain");
            highBand.PEQFreq_2 = spkrFile.GetIntSetting(section, "PEQ2Freq");
            highBand.PEQQ_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Q");
            highBand.PEQGain_2 = (double)spkrFile.GetDoubleSetting(section, "PEQ2Gain");
            highBand.SEQFreq = spkrFile.GetIntSetting(section, "SEQFreq");
            highBand.SEQGain = (double)spkrFile.GetDoubleSetting(section, "SEQGain");
            highBand.HEQFreq = spkrFile.GetIntSetting(section, "HEQFreq");
            highBand.HEQGain = (double)spkrFile.GetDoubleSetting(section, "HEQGain");
        }
    }
}
