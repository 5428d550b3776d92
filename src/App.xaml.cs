using GrapeCity.Tools.TelnoVel.Variables;
using System.Windows;

namespace GrapeCity.Tools.TelnoVel
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Runs before the main window, and so before the first page, is created.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            GlobalVariables.Load();
        }
    }
}
