/*
 * Shows the change-mobile-number screen as a portrait, full-screen activity and closes the soft
 * keyboard when a touch lands outside the country code and number fields while a text field has
 * focus. NoHistory drops the activity from the back stack once the user leaves it, and
 * AdjustResize resizes the window when the keyboard opens.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls;
using Teltetec.Droid.Extensions;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Droid.Views.Base;
using MvvmCross.Platform;

namespace Raldalia.Droid.Views.Profile
{
    [Activity(Theme = "@style/Themes.Fullscreen", NoHistory = true, ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangeMobileNumberView : RaldaliaView<ChangeMobileNumberViewModel>
    {
        public ChangeMobileNumberView() : base(Resource.Layout.ChangeMobileNumberView)
        {
        }

        /// <summary>
        /// The focused field is captured before the base dispatch can move focus, and the dispatch
        /// result is returned unchanged. Both entry fields are passed to IsClickOutside.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var focusView = this.CurrentFocus as EditText;
            var ret = base.DispatchTouchEvent(ev);
            if (focusView != null && ev.IsClickOutside(MobileNumber, CountryCode))
                this.Window.DecorView.HideKeyboard();
            return ret;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        /// <summary>
        /// Each field is found once on first use and cached. The lookup needs the content view to
        /// be set first.
        /// </summary>
        protected EnhancedEditText CountryCode => _countryCode ?? (_countryCode = FindViewById<EnhancedEditText>(Resource.Id.countryCodeText));
        EnhancedEditText _countryCode;
        protected EnhancedEditText MobileNumber => _mobileNumber ?? (_mobileNumber = FindViewById<EnhancedEditText>(Resource.Id.mobileNumberText));
        EnhancedEditText _mobileNumber;
    }
}
