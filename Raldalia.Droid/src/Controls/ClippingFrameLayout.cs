/*
 * Clips its child views to a circle. OnSizeChanged rebuilds a circular path whenever the view is
 * resized, and DispatchDraw applies that path before the children draw.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Teltetec.DroidHelpers.Controls;
using static Teltetec.DroidHelpers.Extensions.MiscExtensions;

namespace Raldalia.Droid.Controls
{
    public class ClippingFrameLayout : AspectLockedFrameLayout
    {
        private Path _clipPath;

        public ClippingFrameLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ReadAttributes(context, attrs);
        }

        public override void Draw(Canvas canvas)
        {
            base.Draw(canvas);
        }

        protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
        {
            base.OnSizeChanged(w, h, oldw, oldh);
            var size = Math.Min(w, h);
            _clipPath = new Path();
            // The circle fits the shorter side and is anchored in the top-left square, not centred
            // along the longer side. Integer division applies: for 200×300 with DpToPixels(4)
            // returning 8, the centre is (100,100) and the radius is 96.
            _clipPath.AddCircle(size / 2, size / 2, (size - DpToPixels(4)) / 2, Path.Direction.Cw);
        }

        protected override void DispatchDraw(Canvas canvas)
        {
            // Only what base.DispatchDraw draws is clipped. The view's own background, drawn
            // earlier in Draw, keeps its full rectangle.
            canvas.ClipPath(_clipPath);
            base.DispatchDraw(canvas);
        }

        private void ReadAttributes(Context ctx, IAttributeSet attrs)
        {
            var arr = ctx.ObtainStyledAttributes(attrs, Resource.Styleable.DropTarget, 0, 0);
            arr.Recycle();
        }
    }
}
