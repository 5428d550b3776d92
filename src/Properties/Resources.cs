using System.Drawing;

namespace GrapeCity.Tools.TelnoVel.Properties
{
    /// <summary>
    /// The images embedded in the program.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// The spinner shown while the temporary directory is deleted; the GIF is a blank placeholder.
        /// </summary>
        internal static Bitmap spinner
        {
            get
            {
                return new Bitmap(typeof(Resources).Assembly.GetManifestResourceStream(
                    "GrapeCity.Tools.TelnoVel.Properties.spinner.gif"));
            }
        }
    }
}
