/*
 * Opens the main window, passing the first command-line argument as a number, or 0 when there is
 * none.
 */
using System.Windows;

namespace FenleRix
{
    public partial class App : Application
    {
        private void App_Startup(object sender, StartupEventArgs e) =>
            new MainWindow(e.Args.Length > 0 ? uint.Parse(e.Args[0]) : 0).Show();
    }
}
