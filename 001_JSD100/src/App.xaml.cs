using System.Threading;
using System.Windows;
using System.Windows.Threading;
using JSD100Lib.Model;

namespace JSD100
{
    public partial class App
    {
        public App()
        {
        }

        private void app_Startup(object sender, StartupEventArgs e)
        {
            DispatcherUnhandledException += App_DispatcherUnhandledException;
        }

        void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            SynchronizationContext.Current.Post(delegate{
                // Log the exception to a file.
                JSDDataSource.Instance.LogException(e.Exception);
            }, null);
            e.Handled = true;
        }
    }

#if !NO_APP_MAIN
    public partial class App
    {
        [System.STAThreadAttribute()]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            var splashScreen = new SplashScreen("images/jsd100.png");
            splashScreen.Show(true);

            var app = new App();
            app.InitializeComponent();
            app.Run();
        }
    }


#endif
}
