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
        /// Only closes the window; nothing is applied or copied here.
        /// </summary>
        private void CloseDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
