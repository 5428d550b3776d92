/*
 * Runs the registry step between GAC removal and MSI uninstall. The bar's maximum comes from the
 * removal document, and RegRemOps.RemoveRegistries runs on a background task. Each progress event
 * posts a one-step advance to the UI thread. The completion event's Success flag selects MsiPage
 * or ErrorPage.
 */
using GrapeCity.Tools.TelnoVel.Containers;
using GrapeCity.Tools.TelnoVel.Operations;
using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using System.Linq;

namespace GrapeCity.Tools.TelnoVel.Pages
{
    /// <summary>
    /// Interaction logic for RegRemovalPage.xaml
    /// </summary>
    public partial class RegRemovalPage : Page
    {
        public RegRemovalPage()
        {
            InitializeComponent();
            // Counts every descendant of the first Registries element, not just its children: two
            // entries that each hold one child element give 4. With no Registries element the
            // result is null, and Maximum keeps its existing value.
            var regCount=
                GlobalVariables.RemoveDocument.Root.Descendants("Registries")?.FirstOrDefault()?.Descendants()?.Count();
            if (regCount != null) pgBar.Maximum = (int)regCount;
            pgBar.Value = 0;
            this.Loaded+=RegRemovalPage_Loaded;
        }

        private void RegRemovalPage_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                var regRemOp = new RegRemOps();
                regRemOp.ProgressChanged += this.RegRemOps_ProgressChanged;
                regRemOp.ProgressCompleted += this.RegRemOps_ProgressCompleted;
                regRemOp.RemoveRegistries();
            });
        }

        private void RegRemOps_ProgressCompleted(object sender, EventArgs e)
        {
            var arg = e as ProgressCompletedArgs;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                if(!arg.Success)
                {
                    NavigationService.Navigate(new ErrorPage());
                }else
                {
                    NavigationService.Navigate(new MsiPage());
                }
            })
            );
        }

        private void RegRemOps_ProgressChanged(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                // One step is added per ProgressChanged event, so the bar fills only when the
                // events match the counted elements.
                pgBar.Value += 1;
            })
            );
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            MiscOps.CloseApp();
        }
    }
}
