using System.Windows.Controls;

namespace JSD100.DefaultSkin.Views {
    public partial class DlgAdvancedComm : UserControl {
        /// <summary>
        /// Only loads the XAML; the view has no code-behind logic.
        /// </summary>
        public DlgAdvancedComm() {
            InitializeComponent();
          }
        }
    }
