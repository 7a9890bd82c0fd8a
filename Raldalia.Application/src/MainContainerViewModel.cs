/*
 * View model for the main container that exposes one command sending the user home through the
 * injected start workflow; the command is created on first read and then reused, and navigation
 * analytics are turned off for this view model.
 */
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.Services;
using Raldalia.Core.Domain.Player.Model;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;

namespace Raldalia.Application
{
    public class MainContainerViewModel : TeltetecViewModelBase
    {
        public MainContainerViewModel(IStartupWorkflow startupWorkflow)
        {
            _startupWorkflow = startupWorkflow;
        }

        public MvxCommand NavigateToHomeCommand
        {
            get
            {
                return _navToHomeCommand ?? (_navToHomeCommand = new MvxCommand(_startupWorkflow.NavigateToHome));
            }
        }

        protected override bool SupportsNavigationAnalytics
        {
            get { return false; }
        }

        private readonly IStartupWorkflow _startupWorkflow;
        private MvxCommand _navToHomeCommand;
    }
}
