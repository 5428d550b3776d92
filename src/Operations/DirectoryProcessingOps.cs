using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.IO;
using System.Linq;

namespace GrapeCity.Tools.TelnoVel.Operations
{
    /// <summary>
    /// Deletes folders with everything in them.
    /// </summary>
    public class DirectoryProcessingOps
    {
        public event EventHandler ProgressChanged;
        public event EventHandler ProgressCompleted;

        /// <summary>
        /// Deletes the folder when it exists; ProgressCompleted is raised in every case.
        /// </summary>
        public void DeleteDirectory(string path)
        {
            MiscOps.RunItems(this, new[] { path }, Delete, ProgressChanged, ProgressCompleted);
        }

        /// <summary>
        /// Deletes every Directory entry of the removal document, environment variables expanded;
        /// an absent folder counts as removed.
        /// </summary>
        public void RemoveDirectories()
        {
            MiscOps.RunItems(this,
                GlobalVariables.RemoveDocument.Root.Descendants("Directory").Select(e => e.Value),
                Delete, ProgressChanged, ProgressCompleted);
        }

        private static bool Delete(string path)
        {
            path = Environment.ExpandEnvironmentVariables(path);
            if (Directory.Exists(path))
            {
                Directory.Delete(path, true);
            }
            return true;
        }
    }
}
