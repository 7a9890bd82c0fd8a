/*
 * Adds a closing app message after its delayed add, then offers a single Continue action that
 * completes the stage when tapped.
 */
using System.Threading.Tasks;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
    public class FtuCompletedStage : BaseFtuStage, IFtuStage
    {
        public async Task Update()
        {
            await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_finish_complete));
            SetActions(FtuAction.Primary(Translation.general_continue, OnStageComplete));
        }
    }
}
