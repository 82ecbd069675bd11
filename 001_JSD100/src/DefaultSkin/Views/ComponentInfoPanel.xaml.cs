using System.Windows.Controls;
using System.Windows;
using JSD100.Properties;

namespace JSD100.DefaultSkin.Views
{
    /// <summary>
    /// ComponentInfoPanel.xaml の相互作用ロジック
    /// </summary>
    public partial class ComponentInfoPanel : UserControl
    {
        /// <summary>
        /// Only loads the XAML; the panel shows the ComponentInfo it is given as DataContext.
        /// </summary>
        public ComponentInfoPanel()
        {
            InitializeComponent();
        }
    }
}
