/*
 * Declares the Commit and Cancel routed commands, owned by ViewCommands, for views to bind.
 */
using System.Windows.Input;

namespace JSD100.DefaultSkin
{
    public static class ViewCommands
    {
        public static RoutedUICommand Commit = new RoutedUICommand("Commit", "Commit", typeof (ViewCommands));
        public static RoutedUICommand Cancel = new RoutedUICommand("Cancel", "Cancel", typeof (ViewCommands));
    }
}
