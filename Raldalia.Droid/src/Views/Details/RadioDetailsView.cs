/*
 * A radio details activity on the shared details base. It only swaps in the radio layout and,
 * after base.OnCreate, fills the recycler with the generic details adapter, adding no divider
 * decoration.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Raldalia.Application.ViewModels.Details;
using Raldalia.Droid.Adapters;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.Details
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class RadioDetailsView : DetailsViewBase<RadioDetailsViewModel>
    {
        public RadioDetailsView() : base(Resource.Layout.view_radio_details)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.Adapter = new DetailsRecyclerAdapter(BindingContext);
        }
    }
}
