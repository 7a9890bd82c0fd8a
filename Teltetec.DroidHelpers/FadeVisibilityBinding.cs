// Replaces the maker's missing Teltetec.DroidHelpers.FadeVisibilityBinding (the "FadeVisibility" custom binding).
using System;
using Android.Views;
using MvvmCross.Binding.Droid.Target;

namespace Teltetec.DroidHelpers
{
    /// <summary>
    /// "FadeVisibility": shows a view by fading it in from transparent and hides it by fading it out, then making it
    /// Gone. Takes a bool, a ViewStates, or a visibility enum/string ("Visible" shows); null hides.
    /// </summary>
    public class FadeVisibilityBinding : MvxAndroidTargetBinding
    {
        /// <summary>Fade duration in milliseconds.</summary>
        public const long FadeDuration = 250;

        private int _change;

        /// <summary>Creates the binding for a view.</summary>
        public FadeVisibilityBinding(View view) : base(view)
        {
        }

        /// <inheritdoc/>
        public override Type TargetType => typeof(object);

        /// <inheritdoc/>
        protected override void SetValueImpl(object target, object value)
        {
            var view = (View)target;
            int change = ++_change;
            if (IsVisible(value))
            {
                if (view.Visibility != ViewStates.Visible)
                {
                    view.Alpha = 0;
                    view.Visibility = ViewStates.Visible;
                }

                view.Animate().Alpha(1).SetDuration(FadeDuration);
                return;
            }

            if (view.Visibility != ViewStates.Visible)
            {
                return;
            }

            view.Animate().Alpha(0).SetDuration(FadeDuration);
            // Gone once the fade is over, unless shown again meanwhile.
            view.PostDelayed(() =>
            {
                if (change == _change)
                {
                    view.Visibility = ViewStates.Gone;
                }
            }, FadeDuration);
        }

        private static bool IsVisible(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool visible:
                    return visible;
                case ViewStates state:
                    return state == ViewStates.Visible;
                case string _:
                case Enum _:
                    return string.Equals(value.ToString(), "Visible", StringComparison.OrdinalIgnoreCase);
                default:
                    return true;
            }
        }
    }
}
