/*
 * Drives firmware updates through the Download object held in firmwareDownload's DataContext.
 * Picking a target in DeviceFirmwareLst sets TargetDevice and enables browsing. Picking a file
 * runs Load, and the download button is enabled only if DownloadConnectionStatus is then true.
 * OnDownloadBtn calls Start. Changing the target disables the button again, so a file must be
 * browsed anew for each new target.
 */
using System.Windows;
using System.Windows.Controls;
using JSD100.Properties;
using JSD100Lib.Model;

namespace JSD100.DefaultSkin.Views
{
    public partial class SWUpdate
    {
        /// <summary>
        /// Path of the last chosen file; it is cleared at each browse, so a cancelled dialog leaves
        /// it null.
        /// </summary>
        private string _dlFile;
        /// <summary>
        /// Starts as "none", so the first pick of any listed device differs from it and disables
        /// the download button.
        /// </summary>
        private string _lastTargetDevice = "none";

        public SWUpdate()
        {
            InitializeComponent();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnDeviceFirmwareSel(object sender, SelectionChangedEventArgs e)
        {
            var dl = firmwareDownload.DataContext as Download;

            // Indexes 0, 1 and 2 map to pic, dsp1 and dsp2; any other index, such as -1 with
            // nothing selected, leaves TargetDevice as it was.
            switch (DeviceFirmwareLst.SelectedIndex)
            {
                case 0:
                    dl.TargetDevice = "pic";
                    RestoreInstructions.Visibility = Visibility.Visible; //Show restore instructions, there is difference in behavior between boards 
                    BrowseBtn.IsEnabled = true;
                    break;
                case 1:
                    dl.TargetDevice = "dsp1";
                    RestoreInstructions.Visibility = Visibility.Hidden;
                    BrowseBtn.IsEnabled = true;
                    break;
                case 2:
                    dl.TargetDevice = "dsp2";
                    RestoreInstructions.Visibility = Visibility.Hidden;
                    BrowseBtn.IsEnabled = true;
                    break;
            }

            if (string.Compare(dl.TargetDevice, _lastTargetDevice) != 0)
                DownloadBtn.IsEnabled = false;
            _lastTargetDevice = dl.TargetDevice;
        }

        private void OnBrowseBtn(object sender, RoutedEventArgs e)
        {
            _dlFile = null;
            var dl = firmwareDownload.DataContext as Download;
            var dlg = new CommonDialog();
            dlg.Filter.Add(new FilterEntry(Properties.Resources.JSD100DLFilter, Properties.Resources.JSD100DLExt));
            dlg.DefaultExtension = Properties.Resources.JSD100DLExt;

            if (dlg.ShowOpen(Application.Current.MainWindow))
            {
                _dlFile = dlg.FileName;
                DownFileName.Text = _dlFile;
                dl.Load(_dlFile); // make sure the DL file type is correct for the boad version
                if (dl.DownloadConnectionStatus)
                    DownloadBtn.IsEnabled = true;
            }
            else
                DownloadBtn.IsEnabled = false;
        }

        private void OnDownloadBtn(object sender, RoutedEventArgs e)
        {
            var dl = firmwareDownload.DataContext as Download;
            dl.Start();
        }
    }
}
