using System.Windows.Controls;

namespace JSD100.DefaultSkin.Views
{
    /// <summary>
    /// Interaction logic for JSDControlPanel.xaml
    /// </summary>
    public partial class JSDControlPanel : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the panel has no code-behind logic.
        /// </summary>
        public JSDControlPanel()
        {
            InitializeComponent();
        }        
    }
}
