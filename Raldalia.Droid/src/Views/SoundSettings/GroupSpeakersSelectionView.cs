/*
 * Fullscreen activity for choosing speakers to group. Each time it resumes, it asks the app's view
 * presenter whether a close was requested for its view model type and, if so, finishes itself. A
 * pending close request is therefore acted on whenever the activity returns to the foreground.
 */
using Android.App;
using Android.Content.PM;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using Raldalia.Droid.PlatformSpecific;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Droid.Views.Base;

namespace Raldalia.Droid.Views.SoundSettings
{
    [Activity(Theme = "@style/Themes.Fullscreen")]
    public class GroupSpeakersSelectionView : RaldaliaView<GroupSpeakersSelectionViewModel>
    {
        public GroupSpeakersSelectionView() : base(Resource.Layout.GroupSpeakersSelection)
        {
        }

        protected override void OnResume()
        {
            base.OnResume();

            var viewPresenter = Mvx.Resolve<IMvxViewPresenter>() as RaldaliaViewPresenter;
            if (viewPresenter.IsCloseRequested(typeof(GroupSpeakersSelectionViewModel)))
            {
                Finish();
                return;
            }
        }
    }
}
