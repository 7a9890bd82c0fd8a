/*
 * Declares a fragment screen whose placement settings are fixed values: it appears in the window
 * frame, is added to the back stack, slides in and out at the bottom, and asks for the dark
 * lights-out mode.
 */
using Android.App;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels.Account;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.Account
{
    public class CountryDialingCodeView : RaldaliaFragment<CountryDialingCodeViewModel>
    {
        public CountryDialingCodeView()
            : base(Resource.Layout.view_country_dialing_code)
        {
        }

        public override int ContainerId { get; } = Resource.Id.windowFrame;
        public override bool AddToBackStack { get; } = true;
        public override int? EntryAnimation { get; } = Resource.Animation.enter_from_bottom;
        public override int? ExitAnimation { get; } = Resource.Animation.exit_from_bottom;
        public override LightsOutMode UseLightsOutMode { get; } = LightsOutMode.Dark;
    }
}
