/*
 * Shows the about-speaker screen as a portrait, full-screen activity bound to
 * AboutSpeakerViewModel, using the layout id passed to the base constructor. After the base
 * OnCreate runs, the recycler list gets a SoundSettingsTemplateSelector, which picks the layout
 * for each item.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Raldalia.Application.ViewModels;
using Raldalia.Droid.Adapters;
using Raldalia.Droid.Views.Base;
using MvvmCross.Core.ViewModels;
using MvvmCross.Droid.Support.V7.RecyclerView;
using MvvmCross.Droid.Support.V7.RecyclerView.ItemTemplates;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(
        Theme = "@style/Themes.Fullscreen",
        ScreenOrientation = ScreenOrientation.Portrait
    )]
    public class AboutSpeakerView : RaldaliaView<AboutSpeakerViewModel>
    {
        public AboutSpeakerView() : base(Resource.Layout.View_AboutSpeaker)
        {
        }

        /// <summary>
        /// The base view gets the recycler through this override.
        /// </summary>
        protected override View MiniPlayerAdjustingView
        {
            get { return Recycler; }
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Recycler.ItemTemplateSelector = new SoundSettingsTemplateSelector();
        }

        protected MvxRecyclerView Recycler
        {
            get
            {
                // The recycler is looked up once and cached in _recycler. If the lookup returns
                // null, the next access tries again.
                return _recycler ??
                    (_recycler = FindViewById<MvxRecyclerView>(Resource.Id.RecyclerView));
            }
        }

        private MvxRecyclerView _recycler;
    }
}
