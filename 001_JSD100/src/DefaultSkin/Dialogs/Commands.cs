using System.Windows.Input;

namespace JSD100.DefaultSkin.Dialogs
{
    /// <summary>
    /// Commands the dialog views raise and their host handles. They are typed ICommand so a view
    /// can call Execute(null); the RoutedUICommand then routes from the focused element up to the
    /// host's CommandBinding.
    /// </summary>
    public static class Commands
    {
        public static readonly ICommand CloseDialog = new RoutedUICommand("Close", "CloseDialog", typeof(Commands));
        public static readonly ICommand SpeakerLibrary = new RoutedUICommand("Speaker Library", "SpeakerLibrary", typeof(Commands));
    }
}
