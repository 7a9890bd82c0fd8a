/*
 * Shows the user profile as a bound recycler list in a portrait, full-screen activity. The
 * recycler is found lazily in the layout, gets a UserProfileRecyclerAdapter in OnCreate and is
 * supplied to the base class as MiniPlayerAdjustingView.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.Profile
{
    [Activity(Theme = "@style/Themes.Fullscreen", ScreenOrientation = ScreenOrientation.Portrait)]
    public class UserProfileView : RaldaliaView<UserProfileViewModel>
    {
        public UserProfileView() : base(Resource.Layout.UserProfileView)
        {
        }

        protected override View MiniPlayerAdjustingView => Recycler;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Runs after base.OnCreate. The adapter shares the activity's BindingContext, so list
            // items bind against it.
            Recycler.Adapter = new UserProfileRecyclerAdapter(BindingContext);
        }

        MvxRecyclerView _recycler;
        MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));
    }
}
