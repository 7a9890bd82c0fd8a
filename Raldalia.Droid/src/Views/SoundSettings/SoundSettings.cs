/*
 * Three settings screens, brightness, loudness and position, each built as an activity on
 * RecyclerViewWithHighlightBase. Each one supplies a recycler and a highlight view, looked up by
 * id on first read and then cached. It also supplies an item template id and a selected index that
 * reads and writes the matching view model's SelectedIndex. After base.OnCreate it sets a vertical
 * highlight offset in pixels. The three classes repeat the same pattern, so a change to one
 * usually belongs in all three.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Teltetec.DroidHelpers.Extensions;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;

namespace Raldalia.Droid.Views.SoundSettings
{
    using global::Android.Support.V7.Widget;
    using MvvmCross.Plugins.WebBrowser;

    /// <summary>
    /// These three screens share one layout and differ in item template and highlight offset.
    /// </summary>
    [Activity(
         Theme = "@style/Themes.Fullscreen")]
    public class BrightnessSettingsView : RecyclerViewWithHighlightBase<BrightnessSettingsViewModel>
    {
        /// <summary>
        /// These caches stay null until the Recycler and SelectHighlight getters first run, which
        /// must be after the content layout is set.
        /// </summary>
        private MvxRecyclerView _recycler;
        private View _selectedHighlight;

        public BrightnessSettingsView() : base(Resource.Layout.View_SoundSettings)
        {
        }

        /// <summary>
        /// The selection is stored in the view model, so the base class reads and writes it there.
        /// </summary>
        protected override int SelectedIndex
        {
            // The setter passes the value straight through with no range check, so any bounds rule
            // lives in the view model.
            get { return ViewModel.SelectedIndex; }
            set { ViewModel.SelectedIndex = value; }
        }

        protected override int ItemTemplateId
        {
            get { return Resource.Layout.SoundSettingsItem_Brightness; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // The highlight offset is set after base.OnCreate, in pixels converted from 45 dp, to
            // match the brightness row layout.
            SelectHighlightVerticalOffset = 45.DpToPixels();
        }

        /// <summary>
        /// If FindViewById returns null, the field stays null and the lookup is tried again on the
        /// next read.
        /// </summary>
        protected override MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.RecyclerView));

        protected override View SelectHighlight => _selectedHighlight ?? (_selectedHighlight = FindViewById<View>(Resource.Id.SelectedHighlight));
    }

    [Activity(
         Theme = "@style/Themes.Fullscreen")]
    public class LoudnessSettingsView : RecyclerViewWithHighlightBase<LoudnessSettingsViewModel>
    {
        private MvxRecyclerView _recycler;
        private View _selectedHighlight;

        /// <summary>
        /// It shares View_SoundSettings with the other two screens, so the RecyclerView and
        /// SelectedHighlight ids resolve the same way here.
        /// </summary>
        public LoudnessSettingsView() : base(Resource.Layout.View_SoundSettings)
        {
        }

        protected override int SelectedIndex
        {
            get { return ViewModel.SelectedIndex; }
            set { ViewModel.SelectedIndex = value; }
        }

        protected override int ItemTemplateId
        {
            get { return Resource.Layout.SoundSettingsItem_Loudness; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // Loudness rows use 68 dp for the highlight offset.
            SelectHighlightVerticalOffset = 68.DpToPixels();
        }

        protected override MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.RecyclerView));

        /// <summary>
        /// Like Recycler, this is cached on the first non-null lookup.
        /// </summary>
        protected override View SelectHighlight => _selectedHighlight ?? (_selectedHighlight = FindViewById<View>(Resource.Id.SelectedHighlight));
    }
    
    [Activity(
        Theme = "@style/Themes.Fullscreen")]
    public class PositionSettingsView : RecyclerViewWithHighlightBase<PositionSettingsViewModel>
    {
        private MvxRecyclerView _recycler;
        private View _selectedHighlight;

        /// <summary>
        /// Only the view model type distinguishes this screen from LoudnessSettingsView: the
        /// layout, template and offset are the same.
        /// </summary>
        public PositionSettingsView() : base(Resource.Layout.View_SoundSettings)
        {
        }

        protected override int SelectedIndex
        {
            get { return ViewModel.SelectedIndex; }
            set { ViewModel.SelectedIndex = value; }
        }

        /// <summary>
        /// Position reuses the loudness item template and its 68 dp highlight offset.
        /// </summary>
        protected override int ItemTemplateId
        {
            get { return Resource.Layout.SoundSettingsItem_Loudness; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            // This is set after base.OnCreate as in the other two screens, and DpToPixels converts
            // 68 dp to pixels.
            SelectHighlightVerticalOffset = 68.DpToPixels();
        }

        protected override MvxRecyclerView Recycler => _recycler ?? (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.RecyclerView));

        protected override View SelectHighlight => _selectedHighlight ?? (_selectedHighlight = FindViewById<View>(Resource.Id.SelectedHighlight));
    }
}
