/*
 * Drives a guide screen whose single command either advances the startup workflow or closes the
 * screen. Init records whether the guide belongs to first-run and whether the user is new,
 * forwarding the new-user flag to the workflow. Both flags start as true, so without Init the
 * command advances the workflow.
 */
using System.Threading.Tasks;
using Raldalia.Application.Services;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application.ViewModels.FTU
{
    public class GuiderViewModel : ViewModelBase
    {
        private readonly IStartupWorkflow _startupWorkflow;
        public GuiderViewModel(IStartupWorkflow startupWorkflow)
        {
            _startupWorkflow = startupWorkflow;
        }

        private MvxAsyncCommand _stepIntoNextViewCommand;

        public MvxAsyncCommand StepIntoNextViewCommand
        {
            get { return _stepIntoNextViewCommand ?? (_stepIntoNextViewCommand = new MvxAsyncCommand(StepIntoNextView)); }
        }

        public bool _isFTU = true;
        public bool _isNewUser = true;

        public void Init(bool IsFtu, bool IsNewUser)
        {
            _isFTU = IsFtu;
            _isNewUser = IsNewUser;
            _startupWorkflow.SetIsNewUser(IsNewUser);
               
        }

        private async Task StepIntoNextView()
        {
            // Within first-run the workflow decides what comes next; otherwise the guide just
            // closes itself.
            if (_isFTU)
            {
                await _startupWorkflow.GuideStepFinish();
            }
            else
            {
                OnClose();
            }
        }

        protected override void OnClose()
        {
            Close(this);
        }
    }
}
