/*
 * Contract for the shared first-time-use flow. It exposes completed steps and available actions as
 * collections, operations to resume or complete setup, a speaker Wi-Fi change, and an input
 * exchange built around InputRequested.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Domain.DeltaModule.Model;
using Raldalia.Core.Domain.Ftu.Model.FtuStages;
using MvvmCross.Core.ViewModels;


namespace Raldalia.Core.Domain.Ftu.Model
{
	public interface IFtuState
	{
		event EventHandler<FtuInputRequestArgs> InputRequested;

		FtuStepCollection CompletedSteps { get; }

		MvxObservableCollection<FtuAction> AvailableActions { get; }

		bool HasRemainingSteps { get; }

		bool IsFirstTimeUse { get; set; }

		Task Initialise();

		Task Update();

		Task ResumeSpeakerSetup();

		Task ResumeServiceSignIn();

		Task SetFtuComplete();

		Task ChangeSpeakerWifi(AudioDevice device);

		void UpdateFtuCompleteAction(Func<Task> onComplete);

		void ClearCompleteAction();

		void PassMessageToCurrentStage(object message);

		/// <summary>
		/// Both parameters are optional, and inputType is a flags value, so a single request may
		/// combine Text and Secure.
		/// </summary>
		Task<string> RequestInput(FtuInputType inputType = FtuInputType.None, object initialValue = null);

		void ProvideInput(string input);

		void CancelInput();

		ILoginUI ActiveLoginUI { get; set; }

		Action HomeNavigateAction { get; set; }

		Type LastStageCompleted { get; }
	}
}
