using GrapeCity.Tools.TelnoVel.Variables;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.Tools.TelnoVel.Operations
{
    /// <summary>
    /// Deletes the registry keys of the removal document.
    /// </summary>
    public class RegRemOps
    {
        private static readonly Dictionary<string, RegistryKey> Hives = new Dictionary<string, RegistryKey>
        {
            { "HKEY_LOCAL_MACHINE", Registry.LocalMachine },
            { "HKEY_CURRENT_USER", Registry.CurrentUser },
            { "HKEY_CLASSES_ROOT", Registry.ClassesRoot },
            { "HKEY_USERS", Registry.Users }
        };

        public event EventHandler ProgressChanged;
        public event EventHandler ProgressCompleted;

        /// <summary>
        /// Deletes every key below the first Registries node with all its subkeys; a key that is
        /// already gone counts as removed.
        /// </summary>
        public void RemoveRegistries()
        {
            MiscOps.RunItems(this,
                GlobalVariables.RemoveDocument.Root.Descendants("Registries").Take(1).SelectMany(n => n.Descendants()).Select(e => e.Value),
                RemoveKey, ProgressChanged, ProgressCompleted);
        }

        private static bool RemoveKey(string path)
        {
            var parts = path.Split(new[] { '\\' }, 2);
            RegistryKey hive;
            if (!Hives.TryGetValue(parts[0], out hive))
            {
                throw new ArgumentException("unknown hive " + parts[0]);
            }
            hive.DeleteSubKeyTree(parts.Length > 1 ? parts[1] : string.Empty, false);
            return true;
        }
    }
}
