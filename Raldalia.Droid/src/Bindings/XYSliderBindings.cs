/*
 * Two-way bindings between an XYSlider's XValue and YValue and float view-model properties. Writes
 * from the view model set the slider property directly. Once SubscribeToEvents runs, the slider's
 * XValueChanged or YValueChanged event is subscribed weakly and pushes each new value back to the
 * source through FireValueChanged. The two classes are identical apart from the axis.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Raldalia.Droid.Controls;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Platform.WeakSubscription;
using MvvmCross.Binding;

namespace Raldalia.Droid.Bindings
{
	public class XYSliderXValueBinding : MvxAndroidTargetBinding
	{
		private IDisposable _subscription;

		public static string BindingName => "XValue";
		public override System.Type TargetType => typeof(float);

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		protected XYSlider Slider => Target as XYSlider;

		public XYSliderXValueBinding(XYSlider slider) : base(slider)
		{

		}

		/// <summary>
		/// Subscribes weakly by event name; the returned token is held in _subscription.
		/// </summary>
		public override void SubscribeToEvents()
		{
			_subscription = Slider.WeakSubscribe<XYSlider, float>("XValueChanged", OnSliderXValueChanged); 
		}

		protected override void SetValueImpl(object target, object value)
		{
			// The value must be a boxed float; any other type fails the cast.
			Slider.XValue = (float)value;
		}

		private void OnSliderXValueChanged(object sender, float val)
		{
			this.FireValueChanged(val);
		}
	}

	public class XYSliderYValueBinding : MvxAndroidTargetBinding
	{
		private IDisposable _subscription;

		public static string BindingName => "YValue";
		public override System.Type TargetType => typeof(float);

		public override MvxBindingMode DefaultMode => MvxBindingMode.TwoWay;

		protected XYSlider Slider => Target as XYSlider;

		public XYSliderYValueBinding(XYSlider slider) : base(slider)
		{

		}

		public override void SubscribeToEvents()
		{
			// Same pattern as the X binding, but on the YValueChanged event.
			_subscription = Slider.WeakSubscribe<XYSlider, float>("YValueChanged", OnSliderYValueChanged);
		}

		protected override void SetValueImpl(object target, object value)
		{
			Slider.YValue = (float)value;
		}

		private void OnSliderYValueChanged(object sender, float val)
		{
			this.FireValueChanged(val);
		}
	}
}
