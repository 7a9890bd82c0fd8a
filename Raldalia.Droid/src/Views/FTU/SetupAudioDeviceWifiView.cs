/*
 * Shows a Wi-Fi setup screen as a fragment placed into the root container and pushed onto the back
 * stack, entering from the left and leaving to the right.
 */
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.FTU
{
    public class SetupAudioDeviceWifiView : RaldaliaFragment<SetupAudioDeviceWifiViewModel>
    {
        public SetupAudioDeviceWifiView() : base(Resource.Layout.SetupAudioDeviceWifiView)
        {
        }

        public override int ContainerId => Resource.Id.root;
        public override bool AddToBackStack => true;
        public override int? EntryAnimation => Resource.Animation.push_left_in;
        public override int? ExitAnimation => Resource.Animation.push_right_out;
    }
}
