/*
 * Forgotten-password activity that sets the window to resize when the soft keyboard opens. It also
 * hides the keyboard when a text field has focus and a touch lands outside the email field.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Teltetec.DroidHelpers.Controls;
using Raldalia.Application.ViewModels.Account;
using Raldalia.Droid.Views.Base;
using Teltetec.Droid.Extensions;

namespace Raldalia.Droid.Views.Account
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ForgottenPasswordView : RaldaliaView<ForgottenPasswordViewModel>
    {
        private EnhancedEditText _emailEditText;

        public ForgottenPasswordView()
            : base(Resource.Layout.delta_forgotten_password)
        { }

        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            // Focus is read before the base dispatch, because dispatching the touch can move focus
            // to another view.
            var currentFocus = CurrentFocus as EditText;
            bool retValue = base.DispatchTouchEvent(ev);

            if (currentFocus != null)
            {
                // Only the email field is tested, so a touch on any other EditText also hides the
                // keyboard.
                if (ev.IsClickOutside(EmailEditText))
                {
                    Window.DecorView.HideKeyboard();
                }
            }
            return retValue;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        protected EnhancedEditText EmailEditText
        {
            get { return _emailEditText ?? (_emailEditText = FindViewById<EnhancedEditText>(Resource.Id.forgottenpassword_email)); }
        }
    }
}
