// Replaces the maker's missing Teltetec.DroidHelpers.Controls.AspectLockedFrameLayout.
using System;
using System.Globalization;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Teltetec.DroidHelpers.Controls
{
    /// <summary>
    /// A frame whose height follows its width: height = width × <see cref="AspectRatio"/> (layout attribute
    /// <c>aspectRatio</c>; 0, the default, leaves the measured size alone).
    /// </summary>
    public class AspectLockedFrameLayout : FrameLayout
    {
        private float _aspectRatio;

        /// <summary>A frame made in code.</summary>
        public AspectLockedFrameLayout(Context context) : base(context)
        {
        }

        /// <summary>A frame inflated from a layout.</summary>
        public AspectLockedFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (float.TryParse(attrs?.GetAttributeValue(null, "aspectRatio"), NumberStyles.Float, CultureInfo.InvariantCulture, out var ratio))
            {
                _aspectRatio = ratio;
            }
        }

        /// <summary>Height divided by width; 0 for no lock. Setting it lays the frame out again.</summary>
        public float AspectRatio
        {
            get => _aspectRatio;
            set
            {
                _aspectRatio = Math.Max(0, value);
                RequestLayout();
            }
        }

        /// <summary>Once the width is known, fixes the height to width × ratio and lays out again when it differs.</summary>
        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            int locked = (int)Math.Round(w * _aspectRatio);
            if (_aspectRatio > 0 && w > 0 && h != locked && LayoutParameters != null)
            {
                LayoutParameters.Height = locked;
                Post(RequestLayout);
            }
        }
    }
}
