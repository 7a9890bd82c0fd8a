/*
 * Portrait, fullscreen activity that only inflates the firmware update layout for its view model
 * and adds nothing beyond the base view.
 */
using Android.App;
using Android.Content.PM;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FirmwareUpdateView : RaldaliaView<FirmwareUpdateViewModel>
    {
        public FirmwareUpdateView() : base(Resource.Layout.FirmwareUpdate)
        {
        }
    }
}
