using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using JSD100Lib.Model;
using JSD100Lib.Model.Config;
using JSD100Lib.Model.UnitControl;

namespace JSD100.UI
{
    public partial class ChannelConfigDialog : INotifyPropertyChanged
    {
        private readonly Auditorium _auditorium;

        /// <summary>
        /// Working copy of the layout. The auditorium's config is written back only when the dialog
        /// closes with a true parameter, so cancelling discards the choice.
        /// </summary>
        private ChannelConfiguration _channelConfig;

        public ChannelConfigDialog(Auditorium auditorium)
        {
            InitializeComponent();
            _auditorium = auditorium;
            _channelConfig = _auditorium.Config.ChannelConfig;
            // XAML bindings resolve against this dialog's own properties.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Each layout flag acts as one radio button of a group. A false write is ignored, since
        /// unchecking is not a choice. A true write selects this layout and re-raises every flag so
        /// the previously checked one turns off.
        /// </summary>
        public bool Channels5_1
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneStandard; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneStandard;
                    UpdateMenuSelection();
                }
            }
        }

        public bool StageChannels
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneStandardStage; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneStandardStage;
                    UpdateMenuSelection();
                }
            }
        }

        public bool ExChannels
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneStandardEx; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneStandardEx;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels5_1Biamp
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneBiamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneBiamp;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels5_1Triamp
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneTriamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneTriamp;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels7_1BiampStage
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneBiampStage; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneBiampStage;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels7_1TriampStage
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneTriampStage; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneTriampStage;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels17_1BiampEx
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneBiampEx17_1; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneBiampEx17_1;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels17_1TriampEx
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneTriampEx17_1; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneTriampEx17_1;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels13_1
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneFour; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneFour;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels13_1Biamp
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneFourBiamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneFourBiamp;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels13_1Triamp
        {
            get { return _channelConfig == ChannelConfiguration.FiveOneFourTriamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.FiveOneFourTriamp;
                    UpdateMenuSelection();
                }
            }
        }

        /// <summary>
        /// Must list every layout flag; a flag missing here would keep showing checked after
        /// another layout is chosen.
        /// </summary>
        private void UpdateMenuSelection()
        {
            RaisePropertyChanged("Channels5_1");
            RaisePropertyChanged("StageChannels");
            RaisePropertyChanged("ExChannels");
            RaisePropertyChanged("Channels5_1Biamp");
            RaisePropertyChanged("Channels5_1Triamp");
            RaisePropertyChanged("Channels7_1BiampStage");
            RaisePropertyChanged("Channels7_1TriampStage");
            RaisePropertyChanged("Channels17_1BiampEx");
            RaisePropertyChanged("Channels17_1TriampEx");
            RaisePropertyChanged("Channels13_1");
            RaisePropertyChanged("Channels13_1Biamp");
            RaisePropertyChanged("Channels13_1Triamp");
        }

        /// <summary>
        /// The output board decides which layouts are offered. These visibility properties raise no
        /// change notification, so they show the board as it was when the binding read them.
        /// </summary>
        public Visibility Analog8_Present
        {
            get
            {
                if ((_auditorium.UnitControl.OutputBoard == OutputBoards.CB4P8AN) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4P8AX) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4PAN) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4PAX))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Same boards as Analog8_Present, except CB4P8AN.
        /// </summary>
        public Visibility Analog16_Present
        {
            get
            {
                if ((_auditorium.UnitControl.OutputBoard == OutputBoards.CB4P8AX) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4PAN) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4PAX))
                {
                    return Visibility.Visible;
                }
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Crossover layouts need CB4P8AX or CB4PAX; the two variants below need CB4PAX alone.
        /// </summary>
        public Visibility Xcrossover_Present
        {
            get
            {
                if ((_auditorium.UnitControl.OutputBoard == OutputBoards.CB4P8AX) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4PAX))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Xcrossover_PresentStageTriamp
        {
            get
            {
                if (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4PAX)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Xcrossover_Present13_1
        {
            get
            {
                if (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4PAX)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Parameter must be the string "True" or "False" in any case; bool.Parse throws on null or
        /// other text. Only true copies the selection back.
        /// </summary>
        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (bool.Parse((string) e.Parameter)) _auditorium.Config.ChannelConfig = _channelConfig;
            Close();
        }
    }
}
