/*
 * Marks a View as selected from a bound boolean and, on later selections, plays a short bounce.
 * The view scales from 1 minus scaleAmount up to full size about its centre, using a bounce
 * interpolator. The view's Tag serves as an "already bound once" flag, so the first value never
 * animates.
 */
using Android.Views.Animations;
using MvvmCross.Binding.Bindings.Target;
using Android.Views;

namespace Raldalia.Droid.Bindings
{
	public class BounceSelectBinding : MvxTargetBinding
	{
		public const string BindingName = "BounceSelect";

		readonly View _view;
		readonly float _scaleTo;
		readonly long _duration;

		public BounceSelectBinding(View view, float scaleAmount = 0.1f, long duration = 500) : base(view)
		{
			_view = view;
			_scaleTo = 1 - scaleAmount;
			_duration = duration;
		}

		public override System.Type TargetType => typeof (View);

		public override MvvmCross.Binding.MvxBindingMode DefaultMode => MvvmCross.Binding.MvxBindingMode.OneWay;

        public override void SetValue(object value)
		{
			if (value == null) return;

			_view.Selected = (bool)value;

			// A null Tag means this is the first value seen, and storing the view in Tag arms
			// later updates. A false value only deselects the view.
			if (_view.Tag == null || !((bool)value))
			{
				_view.Tag = _view;
				return;
			}

			var animSet = new AnimationSet(true);
			// With the defaults, the scale runs from 0.9 to 1 over 500 ms, pivoting at half the
			// width and half the height.
			var animScale = new ScaleAnimation(_scaleTo, 1, _scaleTo, 1, Dimension.RelativeToSelf, 0.5f, Dimension.RelativeToSelf, 0.5f);
			animScale.Duration = _duration;
			animSet.AddAnimation(animScale);
			animSet.Interpolator = new BounceInterpolator();
			animSet.Initialize(_view.MeasuredWidth, _view.MeasuredHeight, _view.MeasuredWidth, _view.MeasuredHeight);
			_view.StartAnimation(animSet);
		}
	}
}
