/*
 * Makes a FrameLayout square by setting both its width and height to the bound integer, for
 * bindings named "CircleSize". Views of any other type are ignored, and so are sizes of zero or
 * less.
 */
using Android.Views;
using Android.Widget;
using MvvmCross.Binding;
using MvvmCross.Binding.Droid.Target;
using System;

namespace Raldalia.Droid.Bindings
{
    public class GenreCircleSizeBinding : MvxAndroidTargetBinding
    {
        public GenreCircleSizeBinding(object target) : base(target)
        {
        }

        public static string BindingName => "CircleSize";

        public override Type TargetType => typeof(int);

        protected override void SetValueImpl(object target, object value)
        {
            var targetView = target as FrameLayout;
            // A direct unboxing cast, so the bound value must arrive as a boxed int.
            var size = (int)value;

            if (targetView != null && size > 0)
            {
                    // Changes the view's existing layout parameters object in place. No new
                    // parameters object is assigned back to the view.
                    var layoutParams = targetView.LayoutParameters;
                    layoutParams.Height = size;
                    layoutParams.Width = size;
            }
        }
    }
}
