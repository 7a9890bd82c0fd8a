// Replaces the maker's missing Teltetec.DroidHelpers.Extensions.MiscExtensions.
using System;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Support;

namespace Teltetec.DroidHelpers.Extensions
{
    /// <summary>
    /// Small helpers for sizes, fonts and bitmaps.
    /// </summary>
    public static class MiscExtensions
    {
        /// <summary>Density-independent pixels to screen pixels (rounded) for the screen's density.</summary>
        public static int DpToPixels(this int dp) => DpToPixels(dp, null);

        /// <summary>
        /// Density-independent pixels to screen pixels (rounded), for the given density or the screen's. This plain
        /// form serves callers that import the class with <c>using static</c>.
        /// </summary>
        public static int DpToPixels(int dp, float? density = null)
        {
            float scale = density ?? Android.App.Application.Context.Resources.DisplayMetrics.Density;
            return (int)Math.Round(dp * scale, MidpointRounding.AwayFromZero);
        }

        /// <summary>Sets the font asset (see <see cref="TypefaceCache"/>) on every text view inside the group, e.g. a toolbar's title.</summary>
        public static void ChangeFont(this ViewGroup group, string fontAssetName)
        {
            var typeface = TypefaceCache.Get(fontAssetName);
            for (int i = 0; i < group.ChildCount; i++)
            {
                switch (group.GetChildAt(i))
                {
                    case TextView text:
                        text.SetTypeface(typeface);
                        break;
                    case ViewGroup child:
                        child.ChangeFont(fontAssetName);
                        break;
                }
            }
        }

        /// <summary>
        /// Blurs a bitmap (three box-blur passes per direction, close to a Gaussian of the given radius in pixels).
        /// Blurs the bitmap itself when <paramref name="canReuseInBitmap"/> is true, else a copy; radius &lt; 1 leaves it as is.
        /// </summary>
        public static Bitmap Blur(this Bitmap bitmap, int radius, bool canReuseInBitmap)
        {
            var result = canReuseInBitmap ? bitmap : bitmap.Copy(Bitmap.Config.Argb8888, true);
            if (radius < 1 || result.Width == 0 || result.Height == 0)
            {
                return result;
            }

            int w = result.Width, h = result.Height;
            var pixels = result.Pixels;
            var buffer = new int[w * h];
            for (int pass = 0; pass < 3; pass++)
            {
                BoxBlur(pixels, buffer, w, h, radius, 1, w);
                BoxBlur(buffer, pixels, h, w, radius, w, 1);
            }

            return result;
        }

        /// <summary>
        /// One box-blur pass along lines: <paramref name="lines"/> lines of <paramref name="length"/> pixels, stepping
        /// <paramref name="step"/> within a line and <paramref name="lineStep"/> between lines (edges are clamped).
        /// </summary>
        private static void BoxBlur(int[] source, int[] target, int length, int lines, int radius, int step, int lineStep)
        {
            int window = radius * 2 + 1;
            for (int line = 0; line < lines; line++)
            {
                int start = line * lineStep;
                long a = 0, r = 0, g = 0, b = 0;
                for (int i = -radius; i <= radius; i++)
                {
                    int p = source[start + Math.Clamp(i, 0, length - 1) * step];
                    a += (p >> 24) & 0xff; r += (p >> 16) & 0xff; g += (p >> 8) & 0xff; b += p & 0xff;
                }

                for (int i = 0; i < length; i++)
                {
                    target[start + i * step] = (int)(a / window) << 24 | (int)(r / window) << 16 | (int)(g / window) << 8 | (int)(b / window);
                    int outgoing = source[start + Math.Clamp(i - radius, 0, length - 1) * step];
                    int incoming = source[start + Math.Clamp(i + radius + 1, 0, length - 1) * step];
                    a += ((incoming >> 24) & 0xff) - ((outgoing >> 24) & 0xff);
                    r += ((incoming >> 16) & 0xff) - ((outgoing >> 16) & 0xff);
                    g += ((incoming >> 8) & 0xff) - ((outgoing >> 8) & 0xff);
                    b += (incoming & 0xff) - (outgoing & 0xff);
                }
            }
        }
    }
}
