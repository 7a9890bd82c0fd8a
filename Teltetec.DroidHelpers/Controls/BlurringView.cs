// Replaces the maker's missing Teltetec.DroidHelpers.Controls.BlurringView.
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Teltetec.DroidHelpers.Extensions;

namespace Teltetec.DroidHelpers.Controls
{
    /// <summary>
    /// A "lights-out" backdrop: draws a blurred copy of a source bitmap (usually a small snapshot of the screen
    /// behind) stretched over the view, then a tinted overlay on top.
    /// </summary>
    public class BlurringView : View
    {
        private readonly Paint _paint = new Paint(PaintFlags.FilterBitmap);
        private Bitmap _blurred;
        private Color _overlayColor = Color.Transparent;
        private const int BlurRadius = 8;

        /// <summary>A backdrop made in code.</summary>
        public BlurringView(Context context) : base(context)
        {
        }

        /// <summary>A backdrop inflated from a layout.</summary>
        public BlurringView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        /// <summary>The blurred copy being shown; null before a source is set.</summary>
        public Bitmap BlurredBitmap => _blurred;

        /// <summary>The tint drawn over the blurred source.</summary>
        public Color OverlayColor => _overlayColor;

        /// <summary>Sets the tint drawn over the blurred source and redraws.</summary>
        public void SetOverlayColor(Color color)
        {
            _overlayColor = color;
            Invalidate();
        }

        /// <summary>Blurs a copy of the bitmap (the source is left untouched) and shows it; null clears the backdrop.</summary>
        public void SetSourceBitmap(Bitmap source)
        {
            var old = _blurred;
            _blurred = source == null || source.IsRecycled ? null : source.Blur(Math.Max(1, Math.Min(BlurRadius, Math.Min(source.Width, source.Height) / 2)), false);
            if (old != null && old != _blurred)
            {
                old.Recycle();
            }

            Invalidate();
        }

        /// <inheritdoc/>
        protected override void OnDraw(Canvas canvas)
        {
            base.OnDraw(canvas);
            if (_blurred != null && !_blurred.IsRecycled)
            {
                canvas.DrawBitmap(_blurred, new Rect(0, 0, _blurred.Width, _blurred.Height), new Rect(0, 0, Width, Height), _paint);
            }

            if (_overlayColor.A > 0)
            {
                canvas.DrawColor(_overlayColor, PorterDuff.Mode.SrcOver);
            }
        }
    }
}
