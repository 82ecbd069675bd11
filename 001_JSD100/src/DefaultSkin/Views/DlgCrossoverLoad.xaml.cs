using System.Windows.Controls;
using System.Windows;
using System;
using JSD100.Properties;
using JSD100Lib.Model;
using JSD100.DefaultSkin.Dialogs;

namespace JSD100.DefaultSkin.Views
{
    /// <summary>
    /// DlgCrossoverLoad
    /// </summary>
    public partial class DlgCrossoverLoad : UserControl
    {
        private Config _config = null;
        #region "Constructor"
        public DlgCrossoverLoad()
        {
            InitializeComponent();
        }
        #endregion

        #region "Event Handler"

        /// <param name="sender">DlgCrossoverLoad.</param>
        /// <param name="e">RouteEventArgs.</param>
        private void DlgCrossoverLoadLoaded(object sender, RoutedEventArgs e)
        {
            // DataContext must be a Config with a SelectedChannel by Loaded, or the lines below
            // dereference null.
            _config = DataContext as Config;

            if (_config.CrossoverCol.CrossoverMode == CrossoverCollection.CrossoverModes.Biamp)
            {
                // The resource folder is appended straight after the documents path, so it has to
                // start with a backslash. Any mode other than Biamp loads the triamp default.
                _config.SpkrLibFilePathName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Properties.Resources.SpeakerFolderBiamp + "\\BiampDefault.ini";
            }
            else
            {
                _config.SpkrLibFilePathName = Environment.GetFolderPath(Environment.SpecialFolder.Personal) + Properties.Resources.SpeakerFolderTriamp + "\\TriampDefault.ini";
            }

            Channel ch = _config.SelectedChannel;
            Channel.Channels tmp = ch.ChannelId;

            DestinationChnlList.ItemsSource = _config.CrossoverCol;

            // Channel ids below BSL map to list index id - 1, so id 3 selects the third crossover.
            // Invalid, BSL and later ids select nothing and leave OK disabled.
            if (tmp != Channel.Channels.Invalid && tmp < Channel.Channels.BSL)
            {
                DestinationChnlList.SelectedIndex = (int)tmp - 1;
                this.OkBtn.IsEnabled = true;
            }
            else
            {
                DestinationChnlList.SelectedIndex = -1;
                this.OkBtn.IsEnabled = false;
            }
        }

        /// <param name="sender">DestinationChnlList is source of System.Objects.SelectionChangedEventHandler event.</param>
        /// <param name="e">SelectionChangedEventArgs.</param>
        private void DetinationChnlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DestinationChnlList.SelectedItems.Count > 0)
            {
                this.OkBtn.IsEnabled = true;
            }
            else
            {
                this.OkBtn.IsEnabled = false;
            }
        }

        /// <summary>
        /// OnOkBtn Button Clicked
        /// </summary>
        /// <param name="sender">DlgCrossoverLoad.</param>
        /// <param name="e">RouteEventArgs.</param>
        private void OnOkBtn(object sender, RoutedEventArgs e)
        {
            // The path is read when OK is clicked, so a change to SpkrLibFilePathName after Loaded
            // takes effect.
            string fileName = _config.SpkrLibFilePathName;

            if (DestinationChnlList.SelectedItems.Count > 0)
            {
                // Get files.
                int count = DestinationChnlList.SelectedItems.Count;
                // Every selected channel is loaded from the same file, in SelectedItems order.
                for(int i=0; i<count; i++)
                {
                    Crossover cross = (Crossover)DestinationChnlList.SelectedItems[i];
                    _config.CrossoverCol.SpeakerLibReadFile(fileName, cross.ChannelName);
                }
            }

            // The dialog closes even when no channel was selected.
            Commands.CloseDialog.Execute(null);
        }

        /// <param name="sender">DlgCrossoverLoad.</param>
        /// <param name="e">RouteEventArgs.</param>
        private void OpenFile_OnClick(object sender, RoutedEventArgs e)
        {
            Commands.SpeakerLibrary.Execute(null);
        }

       /// <param name="sender">DlgCrossoverLoad.</param>
       /// <param name="e">RouteEventArgs.</param>
        private void OnCloseBtn(object sender, RoutedEventArgs e)
        {
            Commands.CloseDialog.Execute(null);
       }

        #endregion    
    }
}
