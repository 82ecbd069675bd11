/*
 * Drives a dialog that copies equalizer settings from one channel and set to chosen channels, or
 * from one whole set to another, using the Config found in the DataContext. On load it builds
 * source and destination channel collections that mirror each configured channel's Active flag. It
 * exposes them as list views to the lists, and fills both set lists with the same four set names.
 * The four selection handlers record the chosen indices, re-run UpdateDestChannelList and show or
 * hide the copy button. The click handler then calls Config.CopyEqChnl or Config.CopyEqSet with
 * those indices.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;


using JSD100Lib.Model;
using JSD100.DefaultSkin.Dialogs;


namespace JSD100.DefaultSkin.Views {
    /// <summary>
    /// Read-only wrapper that gives a list box item a single bindable ItemText string.
    /// </summary>
    public class ListTextItems {
        private string _itemText;

        public ListTextItems(string txt) {
            _itemText = txt;
        }   // ListTextItems

        public string ItemText {
            get { return _itemText; }
        }   // ItemText 
    }   //

    /// <summary>
    /// Interaction logic for dlgEqCopy.xaml
    /// </summary>
    public partial class DlgEqCopy {
        /// <summary>
        /// Filled from the DataContext in EQcopyLoaded; the handlers rely on it, so it must be a
        /// Config before any selection event runs.
        /// </summary>
        Config _config;
        EQ _eq;
        Channel _channel;

        /// <summary>
        /// Zero-based list indices once a handler sets them from SelectedIndex; the starting value
        /// of 1 holds only until then.
        /// </summary>
        int nSelSourceChnl = 1;
        int nSelDestChnl = 1;

        private ChannelCollection _eqCopyDestChannels;

        /// <summary>
        /// Bound from XAML through destChannelSelectList.DataContext being this dialog; null until
        /// EQcopyLoaded creates the view.
        /// </summary>
        public ListCollectionView EqCopyDestChannels {
            get { return _eqCopyDestChannelsView; }
        }   //EqCopyDestChannels

        private ListCollectionView _eqCopyDestChannelsView;

        private ChannelCollection _eqCopySourceChannels;

        public ListCollectionView EqCopySourceChannels {
            get { return _eqCopySourceChannelsView; }
        }   //EqCopySourceChannels

        private ListCollectionView _eqCopySourceChannelsView;


        /// <summary>
        /// Zero-based set indices that match the positions in the set lists and the numbers passed
        /// to the copy methods.
        /// </summary>
        private int nSelSourceSet;
        private int nSelDestSet = 0;

        public DlgEqCopy() {
            this.InitializeComponent();
        }
        private void EQcopyLoaded(object sender, RoutedEventArgs e) {
            JSDDataSource dataSource = JSDDataSource.Instance;
            // An "as" cast, so a DataContext that is not a Config gives null and the next line
            // throws.
            _config = this.DataContext as Config;
            _channel = _config.SelectedChannel;
            _eq = _config.SelectedEQ;

            //set up the Source channel selection list
            _eqCopySourceChannels = new ChannelCollection();
            // Channels are listed in enum order from Left to CH14, so list index = ChannelId -
            // 1, the same index used for ChannelsCol. Invalid is always disabled; other channels
            // follow the configuration's Active flag.
            for (Channel.Channels i = Channel.Channels.Left; i <= Channel.Channels.CH14; i++) {
                Channel sourceChannels = new Channel(i);
                if (i == Channel.Channels.Invalid) {
                    sourceChannels.Active = false;
                }
                else {
                    sourceChannels.Active = _config.ChannelsCol[(int)i - 1].Active;
                }
                _eqCopySourceChannels.Add(sourceChannels);
            }
            this._eqCopySourceChannelsView = CollectionViewSource.GetDefaultView(_eqCopySourceChannels) as ListCollectionView;
            sourceChannelSelectList.DataContext = this;

            _eqCopyDestChannels = new ChannelCollection();
            for (Channel.Channels i = Channel.Channels.Left; i <= Channel.Channels.CH14; i++) {
                Channel destChannels = new Channel(i);
                if (i == Channel.Channels.Invalid) {
                    destChannels.Active = false;
                }
                else {
                    destChannels.Active = _config.ChannelsCol[(int)i - 1].Active;
                }
                _eqCopyDestChannels.Add(destChannels);
            }
            this._eqCopyDestChannelsView = CollectionViewSource.GetDefaultView(_eqCopyDestChannels) as ListCollectionView;
            destChannelSelectList.DataContext = this;

            //init the Dest channel select list with all other channels in the same format
            sourceChannelSelectList.SelectedIndex = (int)_channel.ChannelId - 1;

            //setup the EQ selection listboxes
            List<ListTextItems> listBoxData = LoadListBoxData();
            // Both set lists share one item list, so row i in either list means set i.
            sourceEqSetSelectList.ItemsSource = listBoxData;
            destEqSetSelectList.ItemsSource = listBoxData;

            // Both set fields are set before the SelectedIndex assignments, so any handler these
            // assignments raise already sees matching source and destination sets.
            nSelDestSet = nSelSourceSet = (int)_eq.Set;
            sourceEqSetSelectList.SelectedIndex = nSelSourceSet;
            destEqSetSelectList.SelectedIndex = nSelDestSet;
            // With equal sets at load, this disables the source channel as a destination.
            UpdateDestChannelList();
        }   // EQcopyLoaded

        /// <summary>
        /// Takes set names 0 to 3 from the first format only, so the set lists always show exactly
        /// four rows.
        /// </summary>
        private List<ListTextItems> LoadListBoxData() {
            List<ListTextItems> listBoxItems;

            listBoxItems = new List<ListTextItems>();
            for (int i = 0; i <= 3; i++) {
                var txt = _config.FormatsCol[0].EQSetNames[i];
                ListTextItems item = new ListTextItems(txt);
                listBoxItems.Add(item);
            }
            return listBoxItems;
        }   // LoadListBoxData

        //prohibit copying a channel to the same set and channel (nonsense message)
        private void UpdateDestChannelList() {
            // Restores every destination entry's Active flag from the configuration first, so a
            // channel disabled by an earlier source choice becomes selectable again.
            for (Channel.Channels i = Channel.Channels.Left; i <= Channel.Channels.CH14; i++) {
                if (i != Channel.Channels.Invalid) {
                    _eqCopyDestChannels[(int)i - 1].Active = _config.ChannelsCol[(int)i - 1].Active;
                }
                else {
                    _eqCopyDestChannels[(int)i - 1].Active = false;
                }
            }
            // Skipped while no source channel is selected (index -1). Example: sets 2 and 2 with
            // source row 4 make destination row 4 inactive.
            if (sourceChannelSelectList.SelectedIndex >= 0) {
                if (nSelSourceSet == nSelDestSet) {
                    _eqCopyDestChannels[sourceChannelSelectList.SelectedIndex].Active = false;
                }
            }
        }	// UpdateDestChannelList

        private void SourceChannelSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            nSelSourceChnl = sourceChannelSelectList.SelectedIndex;
            // Clears the destination selection so that a channel chosen for the old source is not
            // kept.
            destChannelSelectList.SelectedIndex = -1;
            UpdateDestChannelList();
            //check to see if we should disable the copy button because 
            // the src/dest addresses are the same
            if (nSelSourceSet == nSelDestSet) {
                EqCopyBtn.Visibility = Visibility.Hidden;
            }
        }   // SourceChannelSelectionList_SelectionChanged

        private void SourceEqSetSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            nSelSourceSet = sourceEqSetSelectList.SelectedIndex;
            UpdateDestChannelList();

            // Different sets make any channel a valid target, so the button is shown. With equal
            // sets, it is hidden only when no destination channel is selected.
            if (nSelSourceSet != nSelDestSet) {
                // setting is okay (caution no infinite loops)
                EqCopyBtn.Visibility = Visibility.Visible;
            }
            else {
                if (destChannelSelectList.SelectedIndex == -1) {
                    EqCopyBtn.Visibility = Visibility.Hidden;
                }
            }
        }   // SourceEqSetSelectionList_SelectionChanged

        private void DestinationChannelSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            nSelDestChnl = destChannelSelectList.SelectedIndex;
            // An empty destination selection with equal sets would mean copying a set onto itself,
            // so the button is hidden. Any selected channel makes a copy possible.
            if (destChannelSelectList.SelectedIndex == -1) {
                if (nSelSourceSet == nSelDestSet) {
                    EqCopyBtn.Visibility = Visibility.Hidden;
                }
            }
            else {
                // setting is okay
                EqCopyBtn.Visibility = Visibility.Visible;
            }
        }   // DestinationChannelSelectionList_SelectionChanged

        private void DestinationEqSetSelectionList_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            nSelDestSet = destEqSetSelectList.SelectedIndex;
            UpdateDestChannelList();
            if (nSelSourceSet != nSelDestSet) {
                EqCopyBtn.Visibility = Visibility.Visible;
            }
            else {
                if (destChannelSelectList.SelectedIndex == -1) {
                    EqCopyBtn.Visibility = Visibility.Hidden;
                }
            }
        }   // DestinationEqSetSelectionList_SelectionChanged

        private void EQcopyBtn_OnClick(object sender, RoutedEventArgs e) {
            // Hidden at once, so a second click cannot repeat the copy until a selection change
            // shows it again.
            EqCopyBtn.Visibility = Visibility.Hidden;

            // The destination list allows several channels. Each is copied in turn, and a
            // destination identical to the source in both set and channel is skipped.
            int numSelChnls = destChannelSelectList.SelectedItems.Count;
            if (numSelChnls > 0) { // Copy to a single channel EQ set or an set of channels
                for (int i = 0; i < numSelChnls; i++) {
                    Channel chnl = (Channel)destChannelSelectList.SelectedItems[i];
                    // ChannelId is converted to the same zero-based index as nSelSourceChnl, e.g.
                    // ChannelId 5 gives 4.
                    nSelDestChnl = (int)(chnl.ChannelId) - 1;
                    if (nSelSourceSet != nSelDestSet || nSelSourceChnl != nSelDestChnl) { 
                        // require a different source or destination channel
                        _config.CopyEqChnl(nSelDestSet, nSelDestChnl, nSelSourceSet, nSelSourceChnl);
                    }
                }
            }
            else { // Copy all 14 channels
                // With no destination channels selected, the whole source set is copied to the
                // destination set, and only when the two sets differ.
                if (nSelSourceSet != nSelDestSet) { // require a different destination set
                    _config.CopyEqSet(nSelDestSet, nSelSourceSet);
                }
            }
         }   // EQcopyBtn_OnClick

        private void OnCloseBtn(object sender, RoutedEventArgs e) {
            // Closes through the shared CloseDialog command with a null parameter.
            Commands.CloseDialog.Execute(null);
        }	// OnCloseBtn

    }   // class DlgEqCopy
}
