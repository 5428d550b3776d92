using GrapeCity.Tools.TelnoVel.Containers;
using GrapeCity.Tools.TelnoVel.Operations;
using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace GrapeCity.Tools.TelnoVel.Pages
{
    /// <summary>
    /// Interaction logic for CommonRemoval.xaml
    /// </summary>
    public partial class CommonRemoval : Page
    {
        /// <summary>
        /// The bar maximum is the number of Directory entries, one step per folder.
        /// </summary>
        public CommonRemoval()
        {
            InitializeComponent();
            pgBar.Maximum = GlobalVariables.RemoveDocument.Root.Descendants("Directory").Count();
            pgBar.Value = 0;
            this.Loaded+=CommonRemoval_Loaded;
        }

        private void CommonRemoval_Loaded(object sender, RoutedEventArgs e)
        {
            // Folders are deleted on a background task so the bar can repaint.
            Task.Factory.StartNew(() =>
            {
                var dpOp = new DirectoryProcessingOps();
                dpOp.ProgressChanged += this.DpOp_ProgressChanged;
                dpOp.ProgressCompleted += this.DpOp_ProgressCompleted;
                dpOp.RemoveDirectories();
            });
        }

        /// <summary>
        /// Success continues to the Visual Studio extensions; failure goes to the error page.
        /// </summary>
        private void DpOp_ProgressCompleted(object sender, EventArgs e)
        {
            var arg = e as ProgressCompletedArgs;
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                if (arg.Success)
                {
                    NavigationService.Navigate(new Vsix());
                }
                else
                {
                    NavigationService.Navigate(new ErrorPage());
                }
            })
            );
        }

        private void DpOp_ProgressChanged(object sender, EventArgs e)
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
