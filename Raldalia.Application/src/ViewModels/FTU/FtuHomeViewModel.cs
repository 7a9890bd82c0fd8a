/*
 * Presents the first-run home screen, exposing the shared FTU state's completed steps and
 * available actions directly. Init decides what happens when the flow completes: re-entering from
 * the app installs an action that closes this screen, otherwise any completion action is cleared.
 * Each appearance stops the startup timer and then refreshes the FTU state on the main thread.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Raldalia.Application.Services;
using Raldalia.Core.Domain.Ftu.Model;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Infrastructure.Logging;

namespace Raldalia.Application.ViewModels.FTU
{
    public class FtuHomeViewModel : ViewModelBase
    {
        private readonly IFtuState _ftuState;

        public FtuHomeViewModel(IFtuState ftuState, IStartupWorkflow startupWorkflow)
        {
            _ftuState = ftuState;
            _startupWorkflow = startupWorkflow;
        }

        private MvxCommand _skipToHomeCommand;
        private Services.IStartupWorkflow _startupWorkflow;

        public IFtuState FtuState => _ftuState;

        public ObservableCollection<FtuProgressStep> FtuProgress => _ftuState.CompletedSteps;

        public ObservableCollection<FtuAction> AvailableActions => _ftuState.AvailableActions;

        public override bool SupportsUpdatePrompt { get { return false; } }

        public MvxCommand SkipToHomeCommand
        {
            // Skipping goes straight home through the startup workflow; the command is created
            // once and cached.
            get { return _skipToHomeCommand ?? (_skipToHomeCommand = new MvxCommand(_startupWorkflow.NavigateToHome)); }
        }

        public void Init(bool reenteringFlowFromApp = false)
        {
            if (reenteringFlowFromApp)
            {
                _ftuState.UpdateFtuCompleteAction(() =>
                {
                    this.Close(this);
                    return Task.FromResult(0);
                });
            }
            else
            {
                _ftuState.ClearCompleteAction();
            }
        }

        public override async Task OnAppearing()
        {
            Timer.StopTimer(TimerKey.StartUpTimer, "startup");
            await base.OnAppearing();
            // The update is not awaited, so OnAppearing completes before the FTU state finishes
            // refreshing.
            InvokeOnMainThread(async () => await _ftuState.Update());
        }
    }
}
