/*
 * Activity for adding a persona to a preset that only supplies its layout to the base view type,
 * with a fullscreen theme and portrait orientation.
 */
using Android.App;
using Android.Content.PM;
using Raldalia.Application.ViewModels.Personas;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.Personas
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class AddPersonaToPresetView : RaldaliaView<AddPersonaToPresetViewModel>
    {
        public AddPersonaToPresetView() 
            : base(Resource.Layout.delta_add_persona)
        {}
    }
}
