/*
 * A details activity that turns off the header colour overlay, fills its recycler with its own
 * adapter and blanks the toolbar title.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Droid.Adapters;

namespace Raldalia.Droid.Views.Details
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PlayMeDetailsView : DetailsViewBase<PlayMeDetailsViewModel>
    {
        public PlayMeDetailsView()
            : base(Resource.Layout.view_personalise_details)
        {
        }

        protected override bool ApplyHeaderColourOverlay => false;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.Adapter = new PlayMeDetailsAdapter(BindingContext);
            // This runs after base.OnCreate, whose UpdateToolbar sets the title from the view
            // model, so the empty title is the one that remains.
            FindViewById<Toolbar>(Resource.Id.toolbar).Title = string.Empty;
        }
    }
}
