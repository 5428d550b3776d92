using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Media.Imaging;

namespace GrapeCity.Tools.TelnoVel.Controls
{
    /// <summary>
    /// An image that shows a bitmap and steps through its GIF frames.
    /// </summary>
    public class AnimatedImage : System.Windows.Controls.Image
    {
        private Bitmap animatedBitmap;

        /// <summary>
        /// The bitmap shown; setting it starts its animation.
        /// </summary>
        public Bitmap AnimatedBitmap
        {
            get { return animatedBitmap; }
            set
            {
                if (animatedBitmap != null) ImageAnimator.StopAnimate(animatedBitmap, OnFrameChanged);
                animatedBitmap = value;
                ShowFrame();
                ImageAnimator.Animate(animatedBitmap, OnFrameChanged);
            }
        }

        /// <summary>
        /// Raised on the animator's thread, so the frame is shown on the dispatcher.
        /// </summary>
        private void OnFrameChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                ImageAnimator.UpdateFrames(animatedBitmap);
                ShowFrame();
            }));
        }

        private void ShowFrame()
        {
            using (var stream = new MemoryStream())
            {
                animatedBitmap.Save(stream, ImageFormat.Png);
                stream.Position = 0;
                Source = BitmapFrame.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
            }
        }
    }
}
