using System.Windows.Controls;

namespace JSD100.DefaultSkin.Views {
    /// <summary>
    /// Interaction logic for AuditoriumSummary.xaml
    /// </summary>
    public partial class AuditoriumSummary : UserControl {
        /// <summary>
        /// Only loads the XAML; the summary has no code-behind logic.
        /// </summary>
        public AuditoriumSummary() {
            InitializeComponent();
        }
    }
}
