/*
 * Portrait, fullscreen activity that only inflates the firmware-update-complete layout for its
 * view model and adds no behaviour to the base view.
 */
using Android.App;
using Android.Content.PM;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class FirmwareUpdateCompleteView : RaldaliaView<FirmwareUpdateCompleteViewModel>
    {
        public FirmwareUpdateCompleteView() : base(Resource.Layout.FirmwareUpdateComplete)
        {
        }
    }
}
