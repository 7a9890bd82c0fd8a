/*
 * Presets screen on a light full-screen theme, bound to PresetsViewModel. A horizontal presets
 * strip sits above a vertical list whose adapter is PresetsAdapter.
 */
using MvvmCross.Plugins.Messenger;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;
using MvvmCross.Platform;
using Raldalia.Droid.Adapters;
using MvvmCross.Binding.Droid.BindingContext;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(
        Theme = "@style/Themes.LightFullscreen"
    )]
    public class PresetsView : RaldaliaView<PresetsViewModel>
    {
        public PresetsView() : base(Resource.Layout.View_Presets)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();

            // The layout managers and the adapter are created anew on every resume. Each return to
            // the screen replaces the previous ones.
            var topLayoutManager = new LinearLayoutManager(this.BaseContext, LinearLayoutManager.Horizontal, false);
            FindViewById<MvxRecyclerView>(Resource.Id.Presets).SetLayoutManager(topLayoutManager);

            var recycler = FindViewById<MvxRecyclerView>(Resource.Id.RecyclerView);
            var bottomLayoutManager = new LinearLayoutManager(this.BaseContext, LinearLayoutManager.Vertical, false);
            recycler.SetLayoutManager(bottomLayoutManager);
            // The adapter shares the activity's binding context, cast to the Android binding
            // context type the adapter requires.
            recycler.Adapter = new PresetsAdapter((IMvxAndroidBindingContext) BindingContext);
        }
    }
}
