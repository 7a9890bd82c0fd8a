/*
 * Shows EQ settings items in a list with a selection highlight, using the shared highlight base
 * class. This view supplies the recycler, the highlight view, the tile layout and a 117 dp
 * vertical offset, and it reads and writes the selected index directly on the view model.
 */
using Android.App;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using Teltetec.DroidHelpers.Controls.RecyclerView;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen")]
    public class EQSettingsView : RecyclerViewWithHighlightBase<EQSettingsViewModel>
    {
        public EQSettingsView() : base(Resource.Layout.EQSettingsView)
        {
        }

        protected override int SelectedIndex { get => ViewModel.SelectedIndex; set => ViewModel.SelectedIndex = value; }
        protected override int ItemTemplateId => Raldalia.Droid.Resource.Layout.SoundSettingsItemEQTile;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Set after base.OnCreate. The value is given in dp and converted to pixels for the
            // current screen density.
            SelectHighlightVerticalOffset = 117.DpToPixels();
        }

        MvxRecyclerView _recycler;
        /// <summary>
        /// Both the recycler and the highlight view are found once on first use and cached.
        /// </summary>
        protected override MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.recycler));

        View _selectedHighlight;
        protected override View SelectHighlight => _selectedHighlight ?? (_selectedHighlight = FindViewById<View>(Resource.Id.selectedHighlight));
    }
}
