/*
 * Shows the screen for a cleanup that failed. On load it logs the failure and deletes
 * GlobalVariables.TempDirectory on a background task while a spinner border is shown. When the
 * deletion reports completion, the spinner is swapped for the message border on the UI thread. One
 * button writes GlobalVariables.Log to a new text file and opens it; the close button ends the
 * process.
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
    /// Interaction logic for ErrorPage.xaml
    /// </summary>
    public partial class ErrorPage : Page
    {
        public ErrorPage()
        {
            InitializeComponent();
            pImage.AnimatedBitmap = Properties.Resources.spinner;
            mbrdr.Visibility = Visibility.Hidden;
            pBrdr.Visibility = Visibility.Visible;
            this.Loaded+=ErrorPage_Loaded;
        }

        private void ErrorPage_Loaded(object sender, RoutedEventArgs e)
        {

            MiscOps.UpdateLog("Cleaning ended with error");
            Task.Factory.StartNew(() =>
            {
                var dpOp = new DirectoryProcessingOps();
                dpOp.ProgressCompleted += this.DpOp_ProgressCompleted;
                dpOp.DeleteDirectory(GlobalVariables.TempDirectory);
            });
        }

        private void DpOp_ProgressCompleted(object sender, EventArgs e)
        {
            // Completion can be raised from the background task, so the visibility swap is posted
            // to the page's Dispatcher.
            this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() =>
            {
                mbrdr.Visibility = Visibility.Visible;
                pBrdr.Visibility = Visibility.Hidden;
            })
            );
        }

        private void closeBtn_Click(object sender, RoutedEventArgs e)
        {
            App.Current.Shutdown();
            Environment.Exit(0);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The file goes in the temp directory's parent because the temp directory itself is
            // deleted on load. A fresh GUID name keeps each export separate.
            var txtpath = Path.Combine(
                new DirectoryInfo(GlobalVariables.TempDirectory).Parent.FullName,
                Guid.NewGuid().ToString() + ".txt");
            File.WriteAllText(txtpath,GlobalVariables.Log);
            Process.Start(txtpath);
        }
    }
}
