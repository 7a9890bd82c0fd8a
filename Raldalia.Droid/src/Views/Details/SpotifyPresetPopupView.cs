/*
 * A popup fragment shown in the window frame and added to the back stack. It slides in and out at
 * the bottom and asks for the light lights-out mode, unlike the dark mode of the dialing code
 * screen.
 */
using Android.App;
using Teltetec.DroidHelpers.Views.BaseInterfaces;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.Details
{
    public class SpotifyPresetPopupView : RaldaliaFragment<SpotifyPresetPopupViewModel>
    {
        public SpotifyPresetPopupView()
            : base(Resource.Layout.view_spotify_preset_popup)
        {
        }

        public override int ContainerId { get; } = Resource.Id.windowFrame;
        public override bool AddToBackStack { get; } = true;
        public override int? EntryAnimation { get; } = Resource.Animation.enter_from_bottom;
        public override int? ExitAnimation { get; } = Resource.Animation.exit_from_bottom;
        public override LightsOutMode UseLightsOutMode { get; } = LightsOutMode.Light;
    }
}
