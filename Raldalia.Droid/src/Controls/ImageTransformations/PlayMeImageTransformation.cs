/*
 * A Picasso transformation that turns the image to grayscale and darkens it with the
 * blackTransparentForegroundColor resource. It draws onto a mutable ARGB_8888 copy. Any exception
 * is logged, and whatever bitmap exists at that point is returned. The finally block recycles the
 * input once a copy exists, then disposes the canvas, paint and color matrix.
 */
using Android.Graphics;
using Android.Support.V4.Content;
using Teltetec.Core.Infrastructure.Logging;
using Square.Picasso;
using Math = System.Math;

namespace Raldalia.Droid.Controls.ImageTransformations
{
    public class PlayMeImageTransformation : Java.Lang.Object, ITransformation
    {
        public virtual string Key
        {
            get
            {
                // Picasso caches transformed images by this key, so every instance shares one
                // fixed key.
                return "PlayMeImageTransformation";
            }
        }

        public virtual Bitmap Transform(Bitmap bitmap)
        {
            // If Copy throws, this still equals the input, so the input is returned and is not
            // recycled below.
            var bitmapTransformed = bitmap;
            Canvas canvasTransformed = null;
            Paint paint = new Paint();
            ColorMatrix colorMatrix = new ColorMatrix();

            try
            {
                bitmapTransformed = bitmap.Copy(Bitmap.Config.Argb8888, true);

                canvasTransformed = new Canvas(bitmapTransformed);

                // A saturation of 0 strips all color, so the filter draws the image in grayscale.
                colorMatrix.SetSaturation(0f);

                paint.SetColorFilter(new ColorMatrixColorFilter(colorMatrix));

                // The original is redrawn through the grayscale filter over the copy at the
                // origin, replacing its colored pixels.
                canvasTransformed.DrawBitmap(bitmap, 0, 0, paint);

                // Darken mode keeps, for each pixel, the darker of the image and the overlay
                // color, so the image only gets darker.
                canvasTransformed.DrawColor(new Color(ContextCompat.GetColor(Android.App.Application.Context, Resource.Color.blackTransparentForegroundColor)), PorterDuff.Mode.Darken);
            }
            catch (System.Exception ex)
            {
                Logger.Error(ex.ToString());
            }
            finally
            {
                // Recycling the source only after a successful copy matches Picasso's rule that
                // the input must be recycled when a new bitmap is returned.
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

                if (paint != null)
                {
                    paint.Dispose();
                    paint = null;
                }

                if (colorMatrix != null)
                {
                    colorMatrix.Dispose();
                    colorMatrix = null;
                }
            }

            return bitmapTransformed;
        }
    }
}
