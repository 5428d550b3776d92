/*
 * Shows the screen for a cleanup that succeeded, in the same way as ErrorPage. On load it logs
 * success and deletes GlobalVariables.TempDirectory on a background task behind a spinner. It
 * swaps to the message border when the deletion completes. Its buttons export the log to a text
 * file and end the process.
 */
using GrapeCity.Tools.TelnoVel.Operations;
using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GrapeCity.Tools.TelnoVel.Properties;

namespace GrapeCity.Tools.TelnoVel.Pages
{
    /// <summary>
    /// Interaction logic for SuccessPage.xaml
    /// </summary>
    public partial class SuccessPage : Page
    {
        public SuccessPage()
        {
            InitializeComponent();

            pImage.AnimatedBitmap = Properties.Resources.spinner;
            // mBrdr stays hidden until DpOp_ProgressCompleted runs, so the result message appears
            // only after temp cleanup finishes.
            mBrdr.Visibility = Visibility.Hidden;
            pBrdr.Visibility = Visibility.Visible;
            this.Loaded+=SuccessPage_Loaded;
        }

        private void SuccessPage_Loaded(object sender, RoutedEventArgs e)
        {
            MiscOps.UpdateLog("Cleaning ended in success.");
            Task.Factory.StartNew(() =>
            {
                var dpOp = new DirectoryProcessingOps();
                dpOp.ProgressCompleted += this.DpOp_ProgressCompleted;
                dpOp.DeleteDirectory(GlobalVariables.TempDirectory);
            });
        }

        private void DpOp_ProgressCompleted(object sender, EventArgs e)
        {
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                mBrdr.Visibility = Visibility.Visible;
                pBrdr.Visibility = Visibility.Hidden;
            })
            );
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
            // Shutdown only requests that the application end; Environment.Exit(0) then ends the
            // process at once, background task included.
            Environment.Exit(0);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The file is written to the temp directory's parent because the temp directory itself
            // is being deleted. The GUID name avoids overwriting earlier exports.
            var txtpath = Path.Combine(
               new DirectoryInfo(GlobalVariables.TempDirectory).Parent.FullName,
               System.Guid.NewGuid().ToString() + ".txt");
            File.WriteAllText(txtpath, GlobalVariables.Log);
            Process.Start(txtpath);
        }
    }
}
