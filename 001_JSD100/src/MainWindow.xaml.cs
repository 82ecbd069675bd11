using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using JSD100.DefaultSkin.Views;
using JSD100.UI;
using JSD100Lib.Model;

namespace JSD100
{
    /// <summary>
    /// The program's window: the auditoriums of JSDDataSource, the selected auditorium's unit and
    /// configuration, its views, the dialogs and the system log.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            // The view registers its minute property as "SleepTimeoutMinute" behind the CLR name
            // SleepTimeout, so XAML cannot bind it by name.
            unitSettings.SetBinding(AdvancedUnitSettings.TimeoutMinuteBoxProperty,
                new Binding("UnitControl.SleepTimeoutMinute") { Mode = BindingMode.TwoWay });
        }

        /// <summary>
        /// The current item of the auditoriums' view, the one selected in the list.
        /// </summary>
        private Auditorium SelectedAuditorium
        {
            get { return (Auditorium)JSDDataSource.Instance.Auditoriums.DefaultView.CurrentItem; }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            JSDDataSource.Instance.Save();
            JSDDataSource.Instance.Destroy();
        }

        private void OnUseDeviceBtn(object sender, RoutedEventArgs e)
        {
            if (DeviceLst.SelectedItem != null)
                SelectedAuditorium.Connection = (Connection)DeviceLst.SelectedItem;
        }

        private void OnConnectBtn(object sender, RoutedEventArgs e)
        {
            SelectedAuditorium.Connect();
        }

        private void OnDisconnectBtn(object sender, RoutedEventArgs e)
        {
            SelectedAuditorium.Disconnect();
        }

        private void OnSendSettingsBtn(object sender, RoutedEventArgs e)
        {
            SelectedAuditorium.SendSettings();
        }

        private void OnReceiveSettingsBtn(object sender, RoutedEventArgs e)
        {
            SelectedAuditorium.ReceiveSettings();
        }

        private void OnSaveUnitBtn(object sender, RoutedEventArgs e)
        {
            SelectedAuditorium.Config.SaveUnitSettings(false, false);
        }

        private void OnBackupBtn(object sender, RoutedEventArgs e)
        {
            SelectedAuditorium.Config.BackupToSDCard();
        }

        private void OnNewConfigBtn(object sender, RoutedEventArgs e)
        {
            string fileName = AskConfigSaveFileName();
            if (fileName != null)
                SelectedAuditorium.NewConfig(fileName);
        }

        /// <summary>
        /// Offers JSD100 files and, under all files, JSD-80 files, which OpenConfig imports.
        /// </summary>
        private void OnOpenConfigBtn(object sender, RoutedEventArgs e)
        {
            var dlg = new CommonDialog();
            dlg.Filter.Add(new FilterEntry("JSD100 configuration", "cfg"));
            dlg.Filter.Add(new FilterEntry("All files (JSD-80 configurations too)", "*"));
            if (dlg.ShowOpen(this))
                SelectedAuditorium.OpenConfig(dlg.FileName);
        }

        private void OnSaveConfigBtn(object sender, RoutedEventArgs e)
        {
            string fileName = AskConfigSaveFileName();
            if (fileName != null)
                SelectedAuditorium.SaveConfig(fileName);
        }

        /// <summary>
        /// The file the user chose to save to, or null when cancelled.
        /// </summary>
        private string AskConfigSaveFileName()
        {
            var dlg = new SaveFileDialog();
            dlg.Filter = "JSD100 configuration|*.cfg";
            dlg.DefaultExt = "cfg";
            return dlg.ShowDialog(this) == true ? dlg.FileName : null;
        }

        private void OnChannelConfigBtn(object sender, RoutedEventArgs e)
        {
            var dlg = new ChannelConfigDialog(SelectedAuditorium);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void OnCrossoverCopyBtn(object sender, RoutedEventArgs e)
        {
            var dlg = new CrossoverCopyDialog();
            dlg.DataContext = SelectedAuditorium.Config;
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void OnCrossoverLoadBtn(object sender, RoutedEventArgs e)
        {
            ShowDialogView(new DlgCrossoverLoad(), SelectedAuditorium.Config);
        }

        private void OnEqCopyBtn(object sender, RoutedEventArgs e)
        {
            ShowDialogView(new DlgEqCopy(), SelectedAuditorium.Config);
        }

        /// <summary>
        /// firmwareDownload inherits the Download from the view's DataContext.
        /// </summary>
        private void OnSWUpdateBtn(object sender, RoutedEventArgs e)
        {
            ShowDialogView(new SWUpdate(), new Download(SelectedAuditorium));
        }

        private void OnAdvancedCommBtn(object sender, RoutedEventArgs e)
        {
            ShowDialogView(new DlgAdvancedComm(), JSDDataSource.Instance);
        }

        /// <summary>
        /// Shows a dialog view over the tabs. The DataContext is set first, as the views read it
        /// when they are loaded.
        /// </summary>
        private void ShowDialogView(UserControl dialog, object dataContext)
        {
            dialog.DataContext = dataContext;
            DialogHost.Child = dialog;
            DialogHost.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes the dialog view shown; the views execute the command with a null parameter.
        /// </summary>
        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogHost.Child = null;
            DialogHost.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Lets the user pick a speaker library file for the selected auditorium's configuration,
        /// which the crossover load dialog then reads.
        /// </summary>
        private void SpeakerLibrary_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dlg = new CommonDialog();
            dlg.Filter.Add(new FilterEntry("Speaker library", "ini"));
            dlg.DefaultExtension = "ini";
            if (dlg.ShowOpen(this))
                SelectedAuditorium.Config.SpkrLibFilePathName = dlg.FileName;
        }

        /// <summary>
        /// The new auditorium goes into the group selected in the groups' grid, and is selected.
        /// </summary>
        private void OnAddAuditoriumBtn(object sender, RoutedEventArgs e)
        {
            AuditoriumCollection auditoriums = JSDDataSource.Instance.Auditoriums;
            var auditorium = new Auditorium("Auditorium " + (auditoriums.Count + 1));
            auditorium.Group = (Group)GroupsGrid.SelectedItem;
            auditoriums.Add(auditorium);
            auditoriums.DefaultView.MoveCurrentTo(auditorium);
        }

        private void OnRemoveAuditoriumBtn(object sender, RoutedEventArgs e)
        {
            Auditorium auditorium = SelectedAuditorium;
            if (auditorium.Connection.Connected)
                auditorium.Disconnect();
            JSDDataSource.Instance.Auditoriums.Remove(auditorium);
        }

        private void OnAddGroupBtn(object sender, RoutedEventArgs e)
        {
            GroupCollection groups = JSDDataSource.Instance.Groups;
            groups.Add(new Group("Group " + (groups.Count + 1)));
        }

        /// <summary>
        /// The group's auditoriums are left with no group before the group is removed.
        /// </summary>
        private void OnRemoveGroupBtn(object sender, RoutedEventArgs e)
        {
            var group = (Group)GroupsGrid.SelectedItem;
            JSDDataSource.Instance.UnassignGroup(group);
            JSDDataSource.Instance.Groups.Remove(group);
            JSDDataSource.Instance.Auditoriums.DefaultView.Refresh();
        }

        /// <summary>
        /// The auditoriums' view groups only when it is built, so it is refreshed to show an
        /// auditorium under its new group.
        /// </summary>
        private void OnAuditoriumGroupChanged(object sender, DataTransferEventArgs e)
        {
            JSDDataSource.Instance.Auditoriums.DefaultView.Refresh();
        }

        private void OnClearLogBtn(object sender, RoutedEventArgs e)
        {
            JSDDataSource.Instance.ClearSystemLog();
        }
    }
}
