using System.Windows;

namespace JSD100SetIP
{
    public partial class App : Application
    {
    }
}
