// Replaces the maker's missing Teltetec.Droid.Extensions (touch, keyboard and snapshot helpers for views).
using System;
using Android.Graphics;
using Android.Views;

namespace Teltetec.Droid.Extensions
{
    /// <summary>
    /// Helpers for views: touches outside views, the soft keyboard and snapshots.
    /// </summary>
    public static class ViewExtensions
    {
        /// <summary>True when the touch lies outside every given view's area on screen (null views are skipped).</summary>
        public static bool IsClickOutside(this MotionEvent ev, params View[] views)
        {
            var location = new int[2];
            foreach (var view in views ?? Array.Empty<View>())
            {
                if (view == null)
                {
                    continue;
                }

                view.GetLocationOnScreen(location);
                var area = new Rect(location[0], location[1], location[0] + view.Width, location[1] + view.Height);
                if (area.Contains((int)ev.RawX, (int)ev.RawY))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Hides the soft keyboard of the view's window.</summary>
        public static void HideKeyboard(this View view)
        {
            // The stand-in's input method is the host's keyboard flag.
            Android.App.AndroidHost.KeyboardShown = false;
        }

        /// <summary>Focuses the view and shows the soft keyboard for it.</summary>
        public static void ShowKeyboard(this View view)
        {
            view.RequestFocus();
            Android.App.AndroidHost.KeyboardShown = true;
        }

        /// <summary>
        /// Draws the view into a bitmap scaled by <paramref name="scale"/> (e.g. 0.1 for a small copy to blur);
        /// at least 1×1 pixel.
        /// </summary>
        public static Bitmap Snapshot(this View view, float scale, Bitmap.Config config)
        {
            int width = Math.Max(1, view.Width), height = Math.Max(1, view.Height);
            var full = Bitmap.CreateBitmap(width, height, config);
            view.Draw(new Canvas(full));
            if (scale == 1f)
            {
                return full;
            }

            var scaled = Bitmap.CreateBitmap(Math.Max(1, (int)(width * scale)), Math.Max(1, (int)(height * scale)), config);
            new Canvas(scaled).DrawBitmap(full, new Rect(0, 0, width, height), new Rect(0, 0, scaled.Width, scaled.Height), new Paint(PaintFlags.FilterBitmap));
            full.Recycle();
            return scaled;
        }
    }
}
