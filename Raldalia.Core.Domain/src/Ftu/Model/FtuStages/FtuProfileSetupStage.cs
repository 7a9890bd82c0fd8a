/*
 * Runs a two-pass profile stage, with _currentPosition telling the passes apart. The first Update
 * shows an intro and a waiting step, pauses 3000 ms, then hands off to the external profile setup.
 * Every later Update fetches the taste profile. If it has genres, the stage posts a generated
 * genre image before it completes; without genres it just logs and completes.
 */
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
    public class FtuProfileSetupStage : BaseFtuStage, IFtuStage
    {
        private readonly ITasty _taste;
        private readonly IProfileImageGenerator _profileImageGenerator;
        private readonly IFtuExternalActions _externalActions;
        /// <summary>
        /// Zero until the first Update runs, and one after that, so only the first call starts the
        /// external setup.
        /// </summary>
        private int _currentPosition;

        public FtuProfileSetupStage(ITasty taste, IProfileImageGenerator imageGenerator, IFtuExternalActions externalActions)
        {
            _profileImageGenerator = imageGenerator;
            _taste = taste;
            _externalActions = externalActions;
        }

        public async Task Update()
        {
            if (_currentPosition == 0)
            {
                _currentPosition++;
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_profile_intro));

                await Steps.DelayedAdd(FtuProgressStep.CreateWaitingAppStep());
                await Steps.DoLongDelay(3000);
                _externalActions.SetupProfile();
            }
            else
            {
                // A null taste or a null genre list falls to the else branch through the
                // null-conditional chain, the same as an empty list.
                var taste = await _taste.Get(true);
                if (taste?.AffinityGenres?.Count > 0)
                {
                    var completedStep = FtuProgressStep.CreateAppStep(Translation.ftu_profile_usermsg_complete);
                    // At most the first three affinity genres go into the image; a list of five,
                    // for example, passes only its first three.
                    completedStep.Genres = _profileImageGenerator.GenerateImage(taste.AffinityGenres.Take(3).ToList(), true);
                    completedStep.GenreProfileHeight = (int)_profileImageGenerator.LastImageHeight;
                    await Steps.DelayedAdd(completedStep);
                    OnStageComplete();
                }
                else
                {
                    Logger.Debug("After completing profile step, user didn't have any taste genres");

                    OnStageComplete();
                }
            }
        }
    }
}
