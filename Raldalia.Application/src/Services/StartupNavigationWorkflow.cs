/*
 * Drives app startup and first-time-use navigation. It initialises the account, config,
 * playability and audio devices, then routes to login, the FTU flow or home. Start only shows the
 * startup screen, and OnStart then does the routing. After the guide, GuideStepFinish calls
 * OnRegistered or OnLoggedIn according to the flag from SetIsNewUser. Whether an FTU chat is in
 * progress is persisted in the status repository. It is saved on registration and deleted whenever
 * home is reached.
 */
using Teltetec.ApplicationHelpers.Navigation;
using Teltetec.ApplicationHelpers.ViewModels;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.ViewModels;
using Raldalia.Application.ViewModels.Account;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Core.Domain.Ftu.Model;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform.Exceptions;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Raldalia.Application.Services
{
    public class StartupNavigationWorkflow : MvxNavigatingObject, IMvxAppStart, IStartupWorkflow
    {
        private readonly IUserAccount _userAccount;
        private readonly IFtuState _ftuState;
        private readonly IConfigManager _configManager;
        private readonly IPlayabilityService _playability;
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IFtuInProgressStatusRepository _ftuInProgressStatusRepo;
        /// <summary>
        /// This flag is set through SetIsNewUser. It drives both the guide parameters and which
        /// finishing path GuideStepFinish takes.
        /// </summary>
        public bool _isNewUser = false;
        /// <summary>
        /// This is always true, so the guide always opens in FTU mode.
        /// </summary>
        private readonly bool _isFtu = true;

        /// <summary>
        /// Leaves every dependency null. On such an instance, any method other than Start,
        /// NavigateToGuide and SetIsNewUser throws when it touches the fields.
        /// </summary>
        public StartupNavigationWorkflow()
        {

        }

        public StartupNavigationWorkflow(
            IUserAccount account,
            IFtuState ftuState
            ,IConfigManager configManager
            ,IPlayabilityService playability
            , IAudioDeviceManager deviceManager
            , IFtuInProgressStatusRepository ftuInProgressRepo
            )
        {
            this._userAccount = account;
            this._ftuState = ftuState;
            // The FTU state gets NavigateToHome as its home action, so the state can end the flow
            // through this class's routing.
            this._ftuState.HomeNavigateAction = NavigateToHome;
            this._configManager = configManager;
            this._playability = playability;
            this._deviceManager = deviceManager;
            _ftuInProgressStatusRepo = ftuInProgressRepo;
        }

        public void Start(object hint=null)
        {
            ShowViewModel<AppStartupViewModel>();
        }

        public async Task OnStart()
        {
            // EnsureInitialisedCore reports whether the account is signed in. Signed-out users go
            // straight to login and skip the FTU checks.
            bool isSignedIn = await EnsureInitialisedCore();
           
             if (!isSignedIn)
             {
                 ShowViewModel<LoginViewModel>();
                 return;
             }
            // IsFirstTimeUse is set before Initialise on every signed-in start.
            _ftuState.IsFirstTimeUse = true;
            await _ftuState.Initialise();

            var ftuStatus = await _ftuInProgressStatusRepo.Load();
            Logger.Debug($"Was Chat in progress? {ftuStatus}? Does FTUState have remaining steps?:{_ftuState.HasRemainingSteps}");

            // Home is chosen when no status was saved, the chat was not in progress, or no FTU
            // steps remain. The status is then deleted and config refreshed before navigating.
            // Only an in-progress chat with remaining steps resumes FtuHomeViewModel.
            if (ftuStatus == null || !ftuStatus.FtuChatIsInProgress || !_ftuState.HasRemainingSteps)
            {
                await _ftuInProgressStatusRepo.Delete();
                await _configManager.RefreshIfRequired(true);
                NavigateToHome();
                return;
            }

            ShowViewModel<FtuHomeViewModel>();
        }

        public async Task<bool> EnsureInitialised()
        {
            // Initialisation runs only when there is no config and no recorded config error. The
            // result is false when initialisation ran now and true when it was already done; it
            // does not report sign-in state.
            if (_configManager.AppConfig == null && !_configManager.LastConfigError.HasValue)
            {
                Logger.Debug("EnsureInitialised: Need initialisation");
                await EnsureInitialisedCore();
                return false;

            }

            Logger.Debug("EnsureInitialised: Already initialised");
            return true;
        } 

        public async Task OnRegistered()
        {
            // The in-progress flag is saved before navigating, so OnStart can resume the chat
            // after a restart.
            await _ftuInProgressStatusRepo.Save(new FtuInProgressStatus() { FtuChatIsInProgress = true });
            await _ftuState.Initialise();
            ShowViewModel<FtuHomeViewModel>(NavigationFlags.ClearBackStack);
        }

        public async Task OnLoggedIn()
        {
            await _ftuState.Initialise();
            
            // For returning users, FTU is marked complete and config refreshed with true before
            // going home.
            await _ftuState.SetFtuComplete();
            await _configManager.RefreshIfRequired(true);
            NavigateToHome();
        }

        public void NavigateToGuide()
        {
            ShowViewModel<GuiderViewModel>(new { IsFtu = _isFtu, IsNewUser = _isNewUser });
        }        

        public void SetIsNewUser(bool IsNewUser)
        {
            this._isNewUser = IsNewUser;
        }

        public async Task GuideStepFinish()
        {
            if (_isNewUser)
            {
                await OnRegistered();
            }
            else
            {
                await OnLoggedIn();
            }
        }

        public void NavigateToHome()
        {
            // The delete runs on the thread pool and is discarded, so navigation does not wait for
            // it and its failures are never observed.
            _ = Task.Run(()=> _ftuInProgressStatusRepo.Delete());

            // Home is the radio screen when the config helper says so, otherwise HomeViewModel.
            // Both clear the back stack.
            if (Core.Domain.Extensions.HomeViewIsRadioHome(_configManager))
            {
                ShowViewModel<ViewModels.Radio.RadioViewModel>(NavigationFlags.ClearBackStack);
            }
            else
            {
                ShowViewModel<HomeViewModel>(NavigationFlags.ClearBackStack);                
            }
        }

        protected void ShowViewModel<T>(NavigationFlags navFlags) where T : MvvmCross.Core.ViewModels.IMvxViewModel
        {
            // Each set flag becomes an entry keyed by its name with the value "true". For example,
            // ClearBackStack alone gives {"ClearBackStack": "true"}. Flags combine, and unset
            // flags add nothing.
            var presentationBundle = new Dictionary<string, string>();
            if (navFlags.HasFlag(NavigationFlags.ClearTop))
            {
                presentationBundle.Add(NavigationFlags.ClearTop.ToString(), "true");
            }
            if (navFlags.HasFlag(NavigationFlags.ReplaceTop))
            {
                presentationBundle.Add(NavigationFlags.ReplaceTop.ToString(), "true");
            }
            if (navFlags.HasFlag(NavigationFlags.ClearBackStack))
            {
                presentationBundle.Add(NavigationFlags.ClearBackStack.ToString(), "true");
            }
            IMvxBundle presentation = new MvxBundle(presentationBundle);
            // The bundle goes in as the presentation bundle, so it reaches the view presenter
            // rather than the view model's parameters.
            ShowViewModel<T>(presentationBundle: presentation);
        }

        private async Task<bool> EnsureInitialisedCore()
        {
            // InitialiseAsync(false) yields the sign-in state. Config is refreshed here with false
            // only for signed-out users; signed-in paths refresh it later with true.
            var isSignedIn = await _userAccount.InitialiseAsync(false);

            if (!isSignedIn)
                await _configManager.RefreshIfRequired(false);

            // Playability and audio devices are initialised whether or not the user is signed in.
            await _playability.Initialise();
            _deviceManager.Initialise();
            return isSignedIn;
        }

        private Task NavigateTo<T>()
            where T : ViewModels.ViewModelBase
        {
            // Only HomeViewModel clears the back stack, and other targets use the plain overload.
            // The returned task is already complete.
            if (typeof(T) == typeof(HomeViewModel))
            {
                ShowViewModel<T>(NavigationFlags.ClearBackStack);
            }
            else
            {
                ShowViewModel<T>();
            }

            return Task.FromResult(0);
        }
    }
}
