using GrapeCity.Tools.TelnoVel.Variables;
using System;
using System.Linq;

namespace GrapeCity.Tools.TelnoVel.Operations
{
    /// <summary>
    /// Uninstalls the Visual Studio extensions of the removal document.
    /// </summary>
    public class VsixOperations
    {
        public event EventHandler ProgressChanged;
        public event EventHandler ProgressCompleted;

        /// <summary>
        /// Runs VSIXInstaller quietly for every identifier below the first vsixes node.
        /// </summary>
        public void UninstallVsix()
        {
            MiscOps.RunItems(this,
                GlobalVariables.RemoveDocument.Root.Descendants("vsixes").Take(1).SelectMany(n => n.Descendants()).Select(e => e.Value),
                id => MiscOps.RunTool(GlobalVariables.VsixInstallerPath, "/q /u:" + id) == 0,
                ProgressChanged, ProgressCompleted);
        }
    }
}
