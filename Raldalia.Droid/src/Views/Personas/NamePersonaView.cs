/*
 * Activity for naming a persona that only passes its layout to the base view type, fullscreen and
 * locked to portrait.
 */
using Android.App;
using Android.Content.PM;
using Raldalia.Application.ViewModels.Personas;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.Personas
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class NamePersonaView : RaldaliaView<NamePersonaViewModel>
    {
        public NamePersonaView()
            : base(Resource.Layout.delta_name_persona)
        { }
    }
}
