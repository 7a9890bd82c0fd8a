/*
 * Sets a View's background from a bound integer drawable resource id, one way from the view model.
 * A null value leaves the background as it is. A non-integer logs a warning and clears the
 * background, and zero also clears it. Any other id is loaded through ContextCompat using the
 * view's own context.
 */
using Android.Content;
using Android.Content.Res;
using Android.Views;
using MvvmCross.Binding;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace Raldalia.Droid.Bindings
{
	public class BackgroundDrawableBinding : MvxTargetBinding
	{
		public const string BindingName = "BackgroundDrawable";

		public BackgroundDrawableBinding(View target) : base(target)
		{
		}

		public override System.Type TargetType => typeof(View);

		public override MvxBindingMode DefaultMode => MvxBindingMode.OneWay;

        public override void SetValue(object value)
		{
			if (value == null) return;

			var target = (View)Target;
			if (!(value is int))
			{
				MvxBindingTrace.Trace(MvxTraceLevel.Warning, "Value was not a valid Drawable");
				target.Background = null;
				return;
			}

			var drawable = (int)value;

			if (0 == drawable)
			{
				target.Background = null;
				return;
			}

			target.Background = Android.Support.V4.Content.ContextCompat.GetDrawable(target.Context, drawable);
		}
	}
}
