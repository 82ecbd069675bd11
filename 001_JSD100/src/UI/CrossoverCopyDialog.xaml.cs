using System.Windows;
using System.Windows.Input;
using JSD100Lib.Model;

namespace JSD100.UI
{
    public partial class CrossoverCopyDialog
    {
        public CrossoverCopyDialog()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the selected channel's crossover to the chosen destination.
        /// </summary>
        private void OnCopyBtn(object sender, RoutedEventArgs e)
        {
            Config config = (Config)DataContext;
            config.CrossoverCopy(config.SelectedChannel.ChannelId, ((Crossover)DestinationLst.SelectedItem).ChannelName);
        }

        /// <summary>
        /// Copies the selected channel's crossover to every main channel but LFE.
        /// </summary>
        private void OnCopyAllBtn(object sender, RoutedEventArgs e)
        {
            ((Config)DataContext).CrossoverCoypyAll();
        }

        /// <summary>
        /// Only closes the window; nothing is applied or copied here.
        /// </summary>
        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
