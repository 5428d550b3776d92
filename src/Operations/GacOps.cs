using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.Linq;

namespace GrapeCity.Tools.TelnoVel.Operations
{
    /// <summary>
    /// Removes the assemblies of the removal document from the global assembly cache.
    /// </summary>
    public class GacOps
    {
        public event EventHandler ProgressChanged;
        public event EventHandler ProgressCompleted;

        /// <summary>
        /// Runs gacutil /u for every GacDll element anywhere in the removal document.
        /// </summary>
        public void UnGac()
        {
            MiscOps.RunItems(this,
                GlobalVariables.RemoveDocument.Root.Descendants("GacDll").Select(e => e.Value),
                name => MiscOps.RunTool(GlobalVariables.GacUtilPath, "/u \"" + name + "\"") == 0,
                ProgressChanged, ProgressCompleted);
        }
    }
}
