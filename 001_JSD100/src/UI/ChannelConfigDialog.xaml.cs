/*
 * Lets the user pick one channel layout for an auditorium and commits it only on confirmation. The
 * constructor copies Config.ChannelConfig into _channelConfig and makes the dialog its own
 * DataContext, so the twelve bool properties act as one selection group over that field. Each
 * getter compares the field with one layout, and each setter stores its layout and raises change
 * notices for all twelve. The Visibility properties read the auditorium's output board, so the
 * view can show only the layouts that board supports. CloseDialog_Executed writes the chosen
 * layout back or discards it, then closes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using JSD100Lib.Model;
using static JSD100Lib.Model.Config;
using static JSD100Lib.Model.UnitControl;

namespace JSD100.UI
{
    public partial class ChannelConfigDialog : INotifyPropertyChanged
    {
        /// <summary>
        /// Source of both the starting layout and the output board, and the target written by
        /// CloseDialog_Executed.
        /// </summary>
        private readonly Auditorium _auditorium;

        /// <summary>
        /// Working selection; changing it leaves _auditorium.Config untouched until the dialog is
        /// closed with a true parameter.
        /// </summary>
        private ChannelConfiguration _channelConfig;

        /// <summary>
        /// auditorium must be non-null with Config and UnitControl set, since the constructor and
        /// the Visibility getters dereference them without checks.
        /// </summary>
        public ChannelConfigDialog(Auditorium auditorium)
        {
            InitializeComponent();
            _auditorium = auditorium;
            _channelConfig = _auditorium.Config.ChannelConfig;
            // Set after the field copy, so the first binding pass already sees the current layout
            // as selected.
            DataContext = this;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void RaisePropertyChanged(string name)
        {
            // With no subscribers the event is null and the notice is skipped.
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(name));
        }

        public bool Channels5_1
        {
            // Each getter compares against a single layout, so at most one of the twelve reads
            // true; if the copied layout matches none of them, all read false.
            get { return _channelConfig == ChannelConfiguration.Chnls5_1; }
            set
            {
                // A false from a bound control is ignored, so only true can change the selection.
                // Clearing the old option happens through the change notices instead, and never
                // leaves _channelConfig empty.
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls5_1;
                    // Notifies all twelve options, not only this one, so the option checked before
                    // re-reads as false.
                    UpdateMenuSelection();
                }
            }
        }

        public bool StageChannels
        {
            get { return _channelConfig == ChannelConfiguration.Stage; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Stage;
                    UpdateMenuSelection();
                }
            }
        }

        public bool ExChannels
        {
            get { return _channelConfig == ChannelConfiguration.Ex; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Ex;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels5_1Biamp
        {
            get { return _channelConfig == ChannelConfiguration.Chnls5_1Biamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls5_1Biamp;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels5_1Triamp
        {
            get { return _channelConfig == ChannelConfiguration.Chnls5_1Triamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls5_1Triamp;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels7_1BiampStage
        {
            get { return _channelConfig == ChannelConfiguration.Chnls7_1BiampStage; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls7_1BiampStage;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels7_1TriampStage
        {
            get { return _channelConfig == ChannelConfiguration.Chnls7_1TriampStage; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls7_1TriampStage;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels17_1BiampEx
        {
            get { return _channelConfig == ChannelConfiguration.Chnls7_1BiampEx; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls7_1BiampEx;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels17_1TriampEx
        {
            get { return _channelConfig == ChannelConfiguration.Chnls7_1TriampEx; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls7_1TriampEx;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels13_1
        {
            get { return _channelConfig == ChannelConfiguration.Chnls13_1; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls13_1;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels13_1Biamp
        {
            get { return _channelConfig == ChannelConfiguration.Chnls13_1Biamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls13_1Biamp;
                    UpdateMenuSelection();
                }
            }
        }

        public bool Channels13_1Triamp
        {
            get { return _channelConfig == ChannelConfiguration.Chnls13_1Triamp; }
            set
            {
                if (value)
                {
                    _channelConfig = ChannelConfiguration.Chnls13_1Triamp;
                    UpdateMenuSelection();
                }
            }
        }

        /// <summary>
        /// Raises a notice for every layout property by name. A new layout property must be added
        /// here, or its control will not refresh when another layout is chosen.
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
        /// Visible for Analog8, CB4P8AX, Analog16 or AES_EBU boards and collapsed for any other.
        /// None of the Visibility properties raise change notices, so each shows the board as it
        /// was when its binding read it.
        /// </summary>
        public Visibility Analog8_Present
        {
            get
            {
                if ((_auditorium.UnitControl.OutputBoard == OutputBoards.Analog8) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.CB4P8AX) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.Analog16) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.AES_EBU))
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
        /// Same boards as Analog8_Present, except Analog8.
        /// </summary>
        public Visibility Analog16_Present
        {
            get
            {
                if ((_auditorium.UnitControl.OutputBoard == OutputBoards.CB4P8AX) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.Analog16) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.AES_EBU))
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
        /// Crossover layouts need CB4P8AX or AES_EBU; the two variants below need AES_EBU alone.
        /// </summary>
        public Visibility Xcrossover_Present
        {
            get
            {
                if ((_auditorium.UnitControl.OutputBoard == OutputBoards.CB4P8AX) ||
                    (_auditorium.UnitControl.OutputBoard == OutputBoards.AES_EBU))
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Xcrossover_PresentStageTriamp
        {
            get
            {
                if (_auditorium.UnitControl.OutputBoard == OutputBoards.AES_EBU)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        public Visibility Xcrossover_Present13_1
        {
            get
            {
                if (_auditorium.UnitControl.OutputBoard == OutputBoards.AES_EBU)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// e.Parameter must be the text "True" or "False" (bool.Parse ignores case). True copies
        /// the working layout into the auditorium's config and false drops it; in both cases the
        /// dialog closes.
        /// </summary>
        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (bool.Parse((string) e.Parameter)) _auditorium.Config.ChannelConfig = _channelConfig;
            Close();
        }
    }
}
