/*
 * Contract for one FTU stage: Init hands it the shared steps, actions and position, Update runs
 * it, and StageComplete signals its end.
 */
using System;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
	public interface IFtuStage
	{
		event EventHandler<bool> StageComplete;

		void Init(FtuStepCollection steps, MvxObservableCollection<FtuAction> actions, int currentPosition);

		Task Update();

		void ReceiveMessage(object message);
	}
}
