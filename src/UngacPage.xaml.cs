/*
 * Runs the GAC removal step. The bar's maximum is the number of GacDll elements anywhere in the
 * removal document, and GacOps.UnGac runs on a background task. Its events reach the UI thread
 * through the Dispatcher. Each ProgressChanged adds one to the bar. ProgressCompleted goes on to
 * RegRemovalPage on success or to ErrorPage on failure.
 */
using GrapeCity.Tools.TelnoVel.Operations;
using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;
using GrapeCity.Tools.TelnoVel.Containers;

namespace GrapeCity.Tools.TelnoVel.Pages
{
    /// <summary>
    /// Interaction logic for UngacPage.xaml
    /// </summary>
    public partial class UngacPage : Page
    {
        public UngacPage()
        {
            InitializeComponent();
            var gacCount=
                GlobalVariables.RemoveDocument.Root.Descendants("GacDll")?.Count();
            if (gacCount != null) pgBar.Maximum = (int)gacCount;
            pgBar.Value = 0;
            this.Loaded+=UngacPage_Loaded;
        }

        private void UngacPage_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                var gacOp = new GacOps();
                gacOp.ProgressChanged += this.GacOps_ProgressChanged;
                gacOp.ProgressCompleted += this.GacOps_ProgressCompleted;
                gacOp.UnGac();
            });
        }

        private void GacOps_ProgressCompleted(object sender, EventArgs e)
        {
            var arg = e as ProgressCompletedArgs;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                // The early return keeps a failed run from also navigating to RegRemovalPage.
                if(!arg.Success)
                {
                    NavigationService.Navigate(new ErrorPage());
                    return;
                }
                NavigationService.Navigate(new RegRemovalPage());
            })
            );
        }

        private void GacOps_ProgressChanged(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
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
