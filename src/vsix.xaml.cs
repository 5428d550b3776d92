/*
 * Runs the VSIX uninstall step. VsixOperations.UninstallVsix runs on a background task, and each
 * progress event adds one to the bar on the UI thread. The completion event navigates to
 * SuccessPage or ErrorPage, and both pages log the result and delete the temp directory.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using GrapeCity.Tools.TelnoVel.Operations;
using System.Threading.Tasks;
using System.Windows.Threading;
using GrapeCity.Tools.TelnoVel.Variables;
using System.Linq;
using GrapeCity.Tools.TelnoVel.Containers;

namespace GrapeCity.Tools.TelnoVel.Pages
{
    /// <summary>
    /// Interaction logic for vsix.xaml
    /// </summary>
    public partial class Vsix : Page
    {
        public Vsix()
        {
            InitializeComponent();
            // Counts all descendants of the first vsixes element: one child holding two elements
            // counts 3. With no such element the chain yields null and Maximum is left unchanged.
            var vsixcount=
                GlobalVariables.RemoveDocument.Root.Descendants("vsixes")?.
                FirstOrDefault()?.Descendants().Count();
            if (vsixcount != null) pgBar.Maximum = (int)vsixcount;
            pgBar.Value = 0;
            this.Loaded+=Vsix_Loaded;
        }

        private void Vsix_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Factory.StartNew(() =>
            {
                var vsixOp = new VsixOperations();
                vsixOp.ProgressChanged += this.VsixOps_ProgressChanged;
                vsixOp.ProgressCompleted += this.VsixOps_ProgressCompleted;
                vsixOp.UninstallVsix();
            });
        }

        private void VsixOps_ProgressCompleted(object sender, EventArgs e)
        {
            
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                // Success is read from the completion args. Only true leads to SuccessPage;
                // anything else falls through to ErrorPage.
                if(((ProgressCompletedArgs)e).Success)
                {
                    NavigationService.Navigate(new SuccessPage());
                    return;
                }

                NavigationService.Navigate(new ErrorPage());
            })
            );
        }

        private void VsixOps_ProgressChanged(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                pgBar.Value++;
            })
            );
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
            Environment.Exit(0);
        }
    }
}
