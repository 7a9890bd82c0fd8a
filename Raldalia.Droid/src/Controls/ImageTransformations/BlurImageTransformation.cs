/*
 * A Picasso transformation that returns a mutable ARGB_8888 copy of the image with a blurred
 * version drawn over it, scaled to fill it. Errors are logged, not thrown, so Picasso always gets
 * a bitmap back.
 */
using Android.Graphics;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.DroidHelpers.Extensions;
using Square.Picasso;
using Math = System.Math;

namespace Raldalia.Droid.Controls.ImageTransformations
{
    public class BlurImageTransformation : Java.Lang.Object, ITransformation
    {
        /// <summary>
        /// Picasso uses this key when caching transformed images, so every instance of this class
        /// shares one fixed key.
        /// </summary>
        public virtual string Key
        {
            get
            {
                return "BlurImageTransformation";
            }
        }

        public virtual Bitmap Transform(Bitmap bitmap)
        {
            // Starting as the input means that if Copy throws, the input is returned and the
            // finally block does not recycle it.
            var bitmapTransformed = bitmap;

            Canvas canvasTransformed = null;
            Bitmap bitmapWithBlur = null;

            try
            {
                bitmapTransformed = bitmap.Copy(Bitmap.Config.Argb8888, true);

                canvasTransformed = new Canvas(bitmapTransformed);

                // The blur radius is one twelfth of the width; for example, a 600 px wide image
                // gives a radius of 50.
                bitmapWithBlur = bitmap.Blur(bitmap.Width / 12, false);

                canvasTransformed.DrawBitmap(bitmapWithBlur, new Rect(0, 0, bitmapWithBlur.Width, bitmapWithBlur.Height),
                    new Rect(0, 0, bitmapTransformed.Width, bitmapTransformed.Height), new Paint(PaintFlags.FilterBitmap));
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            finally
            {
                if (bitmapWithBlur != null)
                {
                    bitmapWithBlur.Recycle();
                    bitmapWithBlur.Dispose();
                    bitmapWithBlur = null;
                }

                // The input is recycled only when a new copy was made, as Picasso expects when a
                // different bitmap is returned. If the blur fails after the copy, the unblurred
                // copy is returned.
                if (bitmapTransformed != bitmap)
                {
                    bitmap.Recycle();
                    bitmap.Dispose();
                    bitmap = null;
                }

                if (canvasTransformed != null)
                {
                    canvasTransformed.SetBitmap(null);
                    canvasTransformed.Dispose();
                    canvasTransformed = null;
                }
            }

            return bitmapTransformed;
        }
    }
}
