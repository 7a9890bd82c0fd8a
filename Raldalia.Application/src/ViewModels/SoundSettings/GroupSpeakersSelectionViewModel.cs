/*
 * Offers two ways to group speakers, as a general speaker group or as a stereo pair, with one
 * command for each that navigates to the matching view model. The title comes from the translated
 * strings when the view model is constructed.
 */
#region Using

using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;

#endregion

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class GroupSpeakersSelectionViewModel : ViewModelBase
    {
        private MvxCommand _navigateToGroupSpeakersCommand;
        private MvxCommand _navigateToSteroPairCommand;

        public GroupSpeakersSelectionViewModel()
        {
            ViewTitle = Translation.groupspeakers_title;
        }

        public MvxCommand NavigateToGroupSpeakersCommand
        {
            get
            {
                // Built on first read and cached in the field, so every binding that reads the
                // property gets the same command instance.
                return _navigateToGroupSpeakersCommand ??
                       (_navigateToGroupSpeakersCommand = new MvxCommand(OnNavigateToGroupSpeakers));
            }
        }

        public MvxCommand NavigateToSteroPairCommand
        {
            get
            {
                return _navigateToSteroPairCommand ??
                       (_navigateToSteroPairCommand = new MvxCommand(OnNavigateToStereoPair));
            }
        }

        /// <summary>
        /// The mini player stays available on this screen.
        /// </summary>
        public override bool SupportsMiniPlayer {
            get { return  true; }
        }

        private void OnNavigateToGroupSpeakers()
        {
            ShowViewModel<GroupSpeakersViewModel>();
        }

        private void OnNavigateToStereoPair()
        {
            ShowViewModel<StereoPairViewModel>();
        }
    }
}
