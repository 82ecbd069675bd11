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
        /// The XAML holds only an empty Grid, so loading it is all the constructor does.
        /// </summary>
        public ComponentInfoPanel()
        {
            InitializeComponent();
        }
    }
}
