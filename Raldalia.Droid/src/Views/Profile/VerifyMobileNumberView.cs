/*
 * Drives a six-box code entry in which each box holds one digit: focus moves right as digits are
 * typed and moves left on backspace in an empty box. The text and key handlers are attached in
 * OnResume and removed in OnPause, so while the activity is in the foreground each box has one
 * subscription per event. Both handlers find a box's neighbours through GetSurroundingDigits, the
 * only place that defines box order. Filling the last box clears focus and hides the keyboard, and
 * so does a touch outside all six boxes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls;
using Teltetec.Droid.Extensions;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.Profile
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class VerifyMobileNumberView : RaldaliaView<VerifyMobileNumberViewModel>
    {
        public VerifyMobileNumberView() : base(Resource.Layout.VerifyMobileNumberView)
        {
        }

        /// <summary>
        /// Focus is captured before the base dispatch. The keyboard is hidden only if a text field
        /// had focus and the touch fell outside every digit box.
        /// </summary>
        public override bool DispatchTouchEvent(MotionEvent ev)
        {
            var focusView = this.CurrentFocus as EditText;
            var ret = base.DispatchTouchEvent(ev);
            if (focusView != null && ev.IsClickOutside(Digit1, Digit2, Digit3, Digit4, Digit5, Digit6))
                this.Window.DecorView.HideKeyboard();
            return ret;
        }

        protected override void OnResume()
        {
            base.OnResume();
            Digit1.TextChanged += OnDigitTextChanged;
            Digit2.TextChanged += OnDigitTextChanged;
            Digit3.TextChanged += OnDigitTextChanged;
            Digit4.TextChanged += OnDigitTextChanged;
            Digit5.TextChanged += OnDigitTextChanged;
            Digit6.TextChanged += OnDigitTextChanged;

            Digit1.KeyPress += OnDigitKeyPress;
            Digit2.KeyPress += OnDigitKeyPress;
            Digit3.KeyPress += OnDigitKeyPress;
            Digit4.KeyPress += OnDigitKeyPress;
            Digit5.KeyPress += OnDigitKeyPress;
            Digit6.KeyPress += OnDigitKeyPress;
        }

        protected override void OnPause()
        {
            base.OnPause();
            Digit1.TextChanged -= OnDigitTextChanged;
            Digit2.TextChanged -= OnDigitTextChanged;
            Digit3.TextChanged -= OnDigitTextChanged;
            Digit4.TextChanged -= OnDigitTextChanged;
            Digit5.TextChanged -= OnDigitTextChanged;
            Digit6.TextChanged -= OnDigitTextChanged;

            Digit1.KeyPress -= OnDigitKeyPress;
            Digit2.KeyPress -= OnDigitKeyPress;
            Digit3.KeyPress -= OnDigitKeyPress;
            Digit4.KeyPress -= OnDigitKeyPress;
            Digit5.KeyPress -= OnDigitKeyPress;
            Digit6.KeyPress -= OnDigitKeyPress;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            this.Window.SetSoftInputMode(SoftInput.AdjustResize);
        }

        void OnDigitTextChanged(object sender, TextChangedEventArgs e)
        {
            // An AfterCount of zero means text was removed rather than entered, so deletions never
            // move focus; backspace navigation is left to OnDigitKeyPress.
            if (e.AfterCount == 0) return;
            var surrounding = GetSurroundingDigits(sender);
            // Example: typing into Digit3 moves focus to Digit4. Typing into Digit6 finds no right
            // neighbour, so the block below runs instead.
            surrounding.Item2?.RequestFocus(FocusSearchDirection.Right);
            if (surrounding.Item2 == null)
            {
                (sender as EditText).ClearFocus();
                this.Window.DecorView.HideKeyboard();
            }
        }

        void OnDigitKeyPress(object sender, View.KeyEventArgs e)
        {
            // Handled starts as false, so the box still processes the key itself. Only key-up
            // events are inspected, so each press is acted on once rather than on both down and
            // up.
            e.Handled = false;
            if (e.Event.Action == KeyEventActions.Up)
            {
                var surrounding = GetSurroundingDigits(sender);
                e.Handled = HandleKeyPress((sender as EnhancedEditText), surrounding.Item2, surrounding.Item1, e);
            }
        }

        bool HandleKeyPress(TextView textView, TextView nextView, TextView previousView, View.KeyEventArgs e)
        {
            // Backspace in an already empty box jumps back to the previous box. The method returns
            // false in every case, so the key is never consumed.
            if (e.KeyCode == Keycode.Del) //Backspace
            {
                if (textView.Text.Length == 0 && previousView != null)
                {
                    previousView.RequestFocus(FocusSearchDirection.Left);
                }
                return false;
            }
            return false;
        }

        (EnhancedEditText Left, EnhancedEditText Right) GetSurroundingDigits(object currentDigit)
        {
            // Compares by reference against the cached boxes. Digit1 has no left neighbour and
            // Digit6 no right one, and any other sender gets (null, null), which the callers treat
            // as having no neighbours.
            if (currentDigit == Digit1) return (null, Digit2);
            else if (currentDigit == Digit2) return (Digit1, Digit3);
            else if (currentDigit == Digit3) return (Digit2, Digit4);
            else if (currentDigit == Digit4) return (Digit3, Digit5);
            else if (currentDigit == Digit5) return (Digit4, Digit6);
            else if (currentDigit == Digit6) return (Digit5, null);
            else return (null, null);
        }

        /// <summary>
        /// Each box is found once on first use and cached; the handlers compare senders against
        /// these cached instances.
        /// </summary>
        protected EnhancedEditText Digit1 => _digit1 ?? (_digit1 = FindViewById<EnhancedEditText>(Resource.Id.digit1Text));
        EnhancedEditText _digit1;
        protected EnhancedEditText Digit2 => _digit2 ?? (_digit2 = FindViewById<EnhancedEditText>(Resource.Id.digit2Text));
        EnhancedEditText _digit2;
        protected EnhancedEditText Digit3 => _digit3 ?? (_digit3 = FindViewById<EnhancedEditText>(Resource.Id.digit3Text));
        EnhancedEditText _digit3;
        protected EnhancedEditText Digit4 => _digit4 ?? (_digit4 = FindViewById<EnhancedEditText>(Resource.Id.digit4Text));
        EnhancedEditText _digit4;
        protected EnhancedEditText Digit5 => _digit5 ?? (_digit5 = FindViewById<EnhancedEditText>(Resource.Id.digit5Text));
        EnhancedEditText _digit5;
        protected EnhancedEditText Digit6 => _digit6 ?? (_digit6 = FindViewById<EnhancedEditText>(Resource.Id.digit6Text));
        EnhancedEditText _digit6;
    }
}
