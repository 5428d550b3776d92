using GrapeCity.Tools.TelnoVel.Variables;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace GrapeCity.Tools.TelnoVel.Operations
{
    /// <summary>
    /// Uninstalls the installed products that the removal document lists.
    /// </summary>
    public class MsiOps
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        public event EventHandler ProgressChanged;
        public event EventHandler ProgressCompleted;

        /// <summary>
        /// The uninstall strings of the installed products whose DisplayName contains the text of
        /// one of the Msi elements of the removal document.
        /// </summary>
        public static List<string> CollectUninstallStrings()
        {
            var names = GlobalVariables.RemoveDocument.Root.Descendants("Msi").Select(e => e.Value).ToList();
            var strings = new List<string>();
            using (var uninstall = Registry.LocalMachine.OpenSubKey(UninstallKey))
            {
                foreach (var product in uninstall?.GetSubKeyNames() ?? new string[0])
                {
                    using (var key = uninstall.OpenSubKey(product))
                    {
                        var displayName = key?.GetValue("DisplayName") as string;
                        var uninstallString = key?.GetValue("UninstallString") as string;
                        if (displayName != null && uninstallString != null && names.Any(displayName.Contains))
                        {
                            strings.Add(uninstallString);
                        }
                    }
                }
            }
            return strings;
        }

        /// <summary>
        /// Runs every uninstall string as a quiet uninstall; exit code 3010 only asks for a restart.
        /// </summary>
        public void UninstallMsis()
        {
            MiscOps.RunItems(this, GlobalVariables.MsiUninstallStrings, Uninstall, ProgressChanged, ProgressCompleted);
        }

        private static bool Uninstall(string uninstallString)
        {
            var match = Regex.Match(uninstallString, "^\\s*(\"[^\"]*\"|\\S+)\\s*(.*)$");
            var arguments = Regex.Replace(match.Groups[2].Value, "^/I", "/X", RegexOptions.IgnoreCase);
            var exitCode = MiscOps.RunTool(match.Groups[1].Value.Trim('"'), arguments + " /qn /norestart");
            return exitCode == 0 || exitCode == 3010;
        }
    }
}
