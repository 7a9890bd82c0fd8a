/*
 * Treble and bass screen in portrait and full screen, built around an XYSlider. A double tap
 * anywhere resets both values to zero. A GestureDetectorCompat is created once the content is set,
 * and DispatchTouchEvent passes it every touch before the view hierarchy sees it.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Controls;
using Raldalia.Droid.Views.Base;
using System;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class TrebleAndBassSettingsView : RaldaliaView<TrebleAndBassSettingsViewModel>
    {
        public TrebleAndBassSettingsView() : base(Resource.Layout.View_TrebleAndBass)
        {
        }

        protected override View MiniPlayerAdjustingView
        {
            get { return Slider; }
        }

        private GestureDetectorCompat _gestureDetector;

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Before OnContentSet, the detector is null and touches go straight to the base. A
            // true result consumes the event, so the views below never receive it.
            if (_gestureDetector?.OnTouchEvent(ev) ?? false)
                return true;

            return base.DispatchTouchEvent(ev);
        }

        protected override void OnContentSet()
        {
            base.OnContentSet();
            _gestureDetector = new GestureDetectorCompat(this, new DoubleTapGestureListener(OnDoubleTap));
        }

        void OnDoubleTap()
        {
            // Both view-model values are set to 0, and the slider is reset as well.
            ViewModel.Bass = ViewModel.Treble = 0f;
            Slider.Reset();
        }

        class DoubleTapGestureListener : GestureDetector.SimpleOnGestureListener
        {
            /// <summary>
            /// Returning true reports the double tap as consumed. The detector then returns true,
            /// and DispatchTouchEvent stops the event.
            /// </summary>
            public override bool OnDoubleTap(MotionEvent e)
            {
            _onDoubleTap?.Invoke();
                return true;
            }
        readonly Action _onDoubleTap;
        public DoubleTapGestureListener(Action onDoubleTap)
        {
            _onDoubleTap = onDoubleTap;
        }
        }

        public XYSlider Slider
        {
            get { return _slider ?? (_slider = FindViewById<XYSlider>(Resource.Id.Slider_TrebleAndBass)); }
        }
        XYSlider _slider;
    }
}
