/*
 * Activity for the balance setting, in which a double tap anywhere resets the balance to zero and
 * resets the slider. Every touch goes first to a gesture detector that OnContentSet creates. Its
 * listener forwards double taps to OnDoubleTap, and events the detector does not consume continue
 * through the normal dispatch.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Controls;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BalanceView : RaldaliaView<BalanceViewModel>
    {
        private GestureDetectorCompat _gestureDetector;
        private XYSlider _slider;

        public BalanceView() : base(Resource.Layout.Balance)
        {
        }

        protected override View MiniPlayerAdjustingView
            => Slider;

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Until OnContentSet creates the detector, the null check sends every touch straight
            // to the base dispatch.
            var gesture = _gestureDetector?.OnTouchEvent(ev) ?? false;
            if (gesture) return true;

            return base.DispatchTouchEvent(ev);
        }

        protected override void OnContentSet()
        {
            base.OnContentSet();

            _gestureDetector = new GestureDetectorCompat(this, new DoubleTapGestureListener(OnDoubleTap));
        }

        private void OnDoubleTap()
        {
            ViewModel.Balance = 0;
            Slider.Reset();
        }

        public XYSlider Slider
            => _slider ?? (_slider = FindViewById<XYSlider>(Resource.Id.slider));

        private class DoubleTapGestureListener : GestureDetector.SimpleOnGestureListener
        {
            private readonly Action _onDoubleTap;

            public DoubleTapGestureListener(Action onDoubleTap)
            {
                _onDoubleTap = onDoubleTap;
            }

            public override bool OnDoubleTap(MotionEvent e)
            {
                _onDoubleTap?.Invoke();
                // Returning true marks the double tap as consumed, so the detector reports the
                // touch handled and DispatchTouchEvent stops there.
                return true;
            }
        }
    }
}
