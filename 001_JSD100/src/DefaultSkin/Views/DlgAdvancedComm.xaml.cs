using System.Windows;
using System.Windows.Controls;
using JSD100Lib.Model;

namespace JSD100.DefaultSkin.Views {
    public partial class DlgAdvancedComm : UserControl {
        /// <summary>
        /// Only loads the XAML; the settings bind to JSDDataSource, the view's DataContext.
        /// </summary>
        public DlgAdvancedComm() {
            InitializeComponent();
          }

        private void OnRefreshNetBtn(object sender, RoutedEventArgs e) {
            JSDDataSource.Instance.RefreshNetDevices();
        }

        private void OnRefreshUsbBtn(object sender, RoutedEventArgs e) {
            JSDDataSource.Instance.RefreshUsbDevices();
        }
        }
    }
