using GrapeCity.Tools.TelnoVel.Operations;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Xml.Linq;

namespace GrapeCity.Tools.TelnoVel.Variables
{
    /// <summary>
    /// State shared by the pages and the operations of one cleaning run.
    /// </summary>
    public static class GlobalVariables
    {
        /// <summary>
        /// The removal document that lists what the steps remove.
        /// </summary>
        public static XDocument RemoveDocument;

        /// <summary>
        /// The temporary directory of this run, deleted on the last page.
        /// </summary>
        public static string TempDirectory;

        /// <summary>
        /// The log of the run, one line per message.
        /// </summary>
        public static string Log = string.Empty;

        /// <summary>
        /// The uninstall strings of the installed products that the removal document lists.
        /// </summary>
        public static IEnumerable<string> MsiUninstallStrings = new string[0];

        /// <summary>
        /// The gacutil to run; by default the one on the PATH.
        /// </summary>
        public static string GacUtilPath = "gacutil";

        /// <summary>
        /// The VSIXInstaller to run; by default the one on the PATH.
        /// </summary>
        public static string VsixInstallerPath = "VSIXInstaller";

        /// <summary>
        /// Fills the variables at start-up, before the first page is created.
        /// </summary>
        public static void Load()
        {
            TempDirectory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(TempDirectory);
            RemoveDocument = XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Remove.xml"));
            GacUtilPath = ConfigurationManager.AppSettings["GacUtilPath"] ?? GacUtilPath;
            VsixInstallerPath = ConfigurationManager.AppSettings["VsixInstallerPath"] ?? VsixInstallerPath;
            MsiUninstallStrings = MsiOps.CollectUninstallStrings();
        }
    }
}
