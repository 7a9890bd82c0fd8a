/*
 * View model behind the mini player bar: each time it appears it flags the mini player as visible
 * through the informer before running the base appearing logic, it turns off the update prompt,
 * and its command opens the full player.
 */
using MvvmCross.Core.ViewModels;
using Raldalia.Application.Services.Views;
using Teltetec.Core.Domain.Account.Model;
using System.Threading.Tasks;

namespace Raldalia.Application.ViewModels.Player
{
    public class MiniPlayerViewModel : PlayerViewModelBase
    {
        private MvxCommand _showPlayerCommand;
        private readonly IMiniPlayerInformer _informer;
        public MiniPlayerViewModel(IServiceAccounts serviceAccounts, IMiniPlayerInformer informer)
            : base(serviceAccounts)
        {
            _informer = informer;
        }

        public override bool SupportsUpdatePrompt
        {
            get 
            {
                return false;
            }
        }

        public MvxCommand ShowPlayerCommand
        {
            // The command is created on first read and then reused.
            get { return _showPlayerCommand ?? (_showPlayerCommand = new MvxCommand(ShowPlayer)); }
        }

        public override Task OnAppearing()
        {
            _informer.IsVisible = true;
            return base.OnAppearing();
        }

        public override bool OnBack()
        {
            return false;
        }

        void ShowPlayer()
        {
            ShowViewModel<PlayerViewModel>();
        }
    }
}
