using System;

namespace GrapeCity.Tools.TelnoVel.Containers
{
    /// <summary>
    /// Raised once when a step has tried all its items.
    /// </summary>
    public class ProgressCompletedArgs : EventArgs
    {
        /// <summary>
        /// True only when every item of the step succeeded.
        /// </summary>
        public bool Success { get; set; }
    }
}
