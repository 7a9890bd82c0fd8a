/*
 * Activity for creating a persona that only supplies its layout to the base view type, with a
 * fullscreen theme and portrait orientation.
 */
using Android.App;
using Android.Content.PM;
using Raldalia.Application.ViewModels.Personas;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.Personas
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class CreatePersonaView : RaldaliaView<CreatePersonaViewModel>
    {
        public CreatePersonaView()
            : base(Resource.Layout.delta_create_persona)
        { }
    }
}
