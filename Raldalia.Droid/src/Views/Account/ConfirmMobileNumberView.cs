/*
 * Declares a mobile number confirmation fragment that only returns fixed values for its base
 * type's placement properties: the popup overlay container, a back-stack entry, slide-in-right and
 * slide-out-left animations, and sticky lights-out mode.
 */
using Raldalia.Droid.Views.Base;
using Android.OS;
using Android.App;
using Android.Views;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels.Account;

namespace Raldalia.Droid.Views.Account
{
    public class ConfirmMobileNumberView : RaldaliaFragment<ConfirmMobileNumberViewModel>
    {
        public ConfirmMobileNumberView()
            : base(Resource.Layout.confirm_mobile_number)
        {
        }

        public override int ContainerId
        {
            get { return Resource.Id.popupOverlay; }
        }

        public override bool AddToBackStack
        {
            // Returns true so the fragment's transaction is added to the back stack rather than
            // replacing the screen for good.
            get { return true; }
        }

        public override int? EntryAnimation
        {
            get { return Resource.Animation.slide_in_right; }
        }

        public override int? ExitAnimation
        {
            get { return Resource.Animation.slide_out_left; }
        }

        public override LightsOutMode UseLightsOutMode
        {
            get
            {
                return LightsOutMode.Sticky;
            }
        }
    }
}
