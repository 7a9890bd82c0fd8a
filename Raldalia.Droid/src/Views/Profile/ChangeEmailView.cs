/*
 * Shows the change-email screen as a portrait, full-screen activity and manages the soft keyboard:
 * the window resizes when the keyboard opens, and a touch outside the email field closes the
 * keyboard while a text field has focus.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls;
using Teltetec.Droid.Extensions;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.Profile
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ChangeEmailView : RaldaliaView<ChangeEmailViewModel>
    {
        public ChangeEmailView() : base(Resource.Layout.ChangeEmailView)
        {
        }

        /// <summary>
        /// Focus is read before the base dispatch, so the check uses the field that had focus when
        /// the touch arrived. The touch is always passed on, and its result is returned unchanged.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var focusView = this.CurrentFocus as EditText;
            var ret = base.DispatchTouchEvent(ev);
            if (focusView != null && ev.IsClickOutside(EmailEditText))
                this.Window.DecorView.HideKeyboard();
            return ret;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        /// <summary>
        /// Looked up once on first use and cached in the field below.
        /// </summary>
        protected EnhancedEditText EmailEditText => _emailEditText ?? (_emailEditText = FindViewById<EnhancedEditText>(Resource.Id.emailEditText));
        EnhancedEditText _emailEditText;
    }
}
