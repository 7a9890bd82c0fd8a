/*
 * Screen shown once every firmware update has finished without error; its back command, created on
 * first read, hands navigation to the startup workflow's home route.
 */
using Raldalia.Application.Services;
using MvvmCross.Core.ViewModels;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class FirmwareUpdateCompleteViewModel : ViewModelBase
    {
        MvxCommand _backCommand;
        private IStartupWorkflow _startupWorkflow;

        public FirmwareUpdateCompleteViewModel(IStartupWorkflow startupWorkflow)
        {
            _startupWorkflow = startupWorkflow;
        }

        public MvxCommand BackCommand
        {
            get { return this._backCommand ?? (this._backCommand = new MvxCommand(this.NavigateBack)); }
        }

        /// <summary>
        /// Goes home through the workflow rather than closing this screen.
        /// </summary>
        private void NavigateBack()
        {
           _startupWorkflow.NavigateToHome();
        }
    }
}
