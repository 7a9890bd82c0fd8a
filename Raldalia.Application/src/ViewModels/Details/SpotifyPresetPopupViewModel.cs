/*
 * A popup view model with no state or commands of its own that hides the mini player.
 */
using Raldalia.Application.ViewModels;

namespace Raldalia.Application.ViewModels.Details {
    public class SpotifyPresetPopupViewModel :ViewModelBase
    {
        public SpotifyPresetPopupViewModel()
        {
        }

        public override bool SupportsMiniPlayer { get { return false; } }
    }
}
