/*
 * Sets a TextView's text size from a bound integer, scaled by the device screen width, which is
 * measured once at construction.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace Raldalia.Droid.Bindings
{
	public class GenreCircleFontSizeBinding : MvxAndroidTargetBinding
	{
		public static string BindingName  => "CircleFontSize";
		public override System.Type TargetType => typeof(int);

		private float _screenMultiplier;

		public GenreCircleFontSizeBinding(object target) : base(target)
		{
			var wm = Android.App.Application.Context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
			var size = new Point();
			wm.DefaultDisplay.GetSize(size);

			// The multiplier is 1000 divided by the display width in pixels, so wider screens get
			// smaller text per unit; at 1080 px it is about 0.926.
			_screenMultiplier = 1000f / size.X;
		}

		protected override void SetValueImpl(object target, object value)
		{
			var textView = target as TextView; // target can be any View 
			int val = (int)value;

			// Non-positive values and non-TextView targets leave the size unchanged. Example: 40 ×
			// 0.125 × 0.926 ≈ 4.63 sp.
			if (textView != null && val > 0)
			{
				textView.SetTextSize(ComplexUnitType.Sp, val * 0.125f * _screenMultiplier);
			}
		}
	}
}
