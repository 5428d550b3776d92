/*
 * Runs the MSI uninstall step. A background task calls MsiOps.UninstallMsis; its progress events
 * advance the bar and its completion event picks the next page. UI updates are posted through the
 * Dispatcher because the events come from the task. With no uninstall strings, the step is
 * skipped.
 */
using GrapeCity.Tools.TelnoVel.Containers;
using GrapeCity.Tools.TelnoVel.Operations;
using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Threading;

namespace GrapeCity.Tools.TelnoVel.Pages
{
    /// <summary>
    /// Interaction logic for MsiPage.xaml
    /// </summary>
    public partial class MsiPage : Page
    {
        public MsiPage()
        {
            InitializeComponent();
            // The extra 1, with Value starting at 1, leaves the bar partly filled. With 3
            // uninstall strings it reads 1 of 4 before any progress event.
            pgBar.Maximum =
                GlobalVariables.MsiUninstallStrings.Count() + 1;
            pgBar.Value = 1;
            this.Loaded+=MsiPage_Loaded;
        }

        private void MsiPage_Loaded(object sender, RoutedEventArgs e)
        {
            // An empty list goes straight to CommonRemoval without creating MsiOps.
            if (GlobalVariables.MsiUninstallStrings.Count()==0)
            {
                NavigationService.Navigate(new CommonRemoval());
                return;
            }
            Task.Factory.StartNew(() =>
            {
                var msiOp = new MsiOps();
                msiOp.ProgressChanged += this.MsiOp_ProgressChanged;
                msiOp.ProgressCompleted += this.MsiOp_ProgressCompleted;
                msiOp.UninstallMsis();
            });
        }

        private void MsiOp_ProgressCompleted(object sender, EventArgs e)
        {
            var arg = e as ProgressCompletedArgs;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                // On success the flow continues to CommonRemoval. A failed uninstall goes to
                // ErrorPage, which logs the error and deletes the temp directory.
                if(arg.Success)
                {
                    NavigationService.Navigate(new CommonRemoval());
                }
                else
                {
                    NavigationService.Navigate(new ErrorPage());
                }
            })
            );
        }

        private void MsiOp_ProgressChanged(object sender, EventArgs e)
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
