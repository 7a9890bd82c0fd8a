/*
 * Offers sign-in to service accounts that are not yet signed in, and can show free-trial offers
 * first. Update starts the flow once; on first-time use the caller awaits it, otherwise it runs in
 * the background. OnSignedInAccountsUpdated walks the configured trial offers in order using
 * _trialIndex, shows the first one that applies, and falls through to OnShowServices when none is
 * left. Choosing a service attaches three account event handlers, and whichever outcome fires
 * first detaches all three and moves the conversation on through the main-thread dispatcher. The
 * stage completes when no account is left to sign into or the user declines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Plugins.WebBrowser;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
    public class FtuServiceSignInStage : BaseFtuStage, IFtuStage
    {
        private IServiceAccounts _serviceAccounts;
        private IConfigManager _configManager;
        /// <summary>
        /// Joined names of the signed-in services, rebuilt on each listing and after each
        /// successful sign-in.
        /// </summary>
        private string _services;
        private int _currentPosition;
        /// <summary>
        /// Position in the trial offer list. It persists between passes, so an offer that was
        /// skipped is not shown again.
        /// </summary>
        private int _trialIndex;
        /// <summary>
        /// Account currently being signed in. Set in OnServiceSignIn and cleared once the success
        /// handler has queued its reply.
        /// </summary>
        private ServiceAccount _signingInService;
        private IMvxMainThreadDispatcher _dispatcher;
        private IMvxWebBrowserTask _browserTask;

        public FtuServiceSignInStage(IConfigManager configManager, IServiceAccounts serviceAccounts, IMvxMainThreadDispatcher dispatcher, IMvxWebBrowserTask browserTask)
        {
            _serviceAccounts = serviceAccounts;
            _dispatcher = dispatcher;
            _configManager = configManager;
            _browserTask = browserTask;
        }

        public async Task Update()
        {
            if( _currentPosition == 0 )
            {
                _currentPosition++;

                // On first-time use, Update does not return until the first prompt is shown;
                // otherwise it returns at once and the listing continues in the background.
                if( FtuState.IsFirstTimeUse)
                {
                    await OnSignedInAccountsUpdated();
                }
                else
                {
                    OnSignedInAccountsUpdated().AndLogExceptions();
                }
            }
        }

        private async Task OnSignedInAccountsUpdated()
        {
            Steps.AddWaiting();
            // A waiting step is shown while the accounts load.
            var services = await _serviceAccounts.GetServiceAccounts();

            // Two cases complete the stage here: there are no accounts at all, or below, every
            // account is already signed in.
            if( services.Count == 0 )
            {
                Logger.Debug("Ftu Service Sign Up - No services - stage complete");
                OnStageComplete();
                return;
            }

            var signedInServices = services.Where(s => s.IsSignedIn).ToList();
            var notSignedInCount = services.Count(s => !s.IsSignedIn);

            Logger.Debug($"Total services count:{services.Count} Signed in service count: {signedInServices.Count}, Available for sign in count: {notSignedInCount}");

            if( notSignedInCount == 0 )
            {
                Logger.Debug("Ftu Service Sign Up - No available services - stage complete");
                OnStageComplete();
                return;
            }

            // Trial candidates are services that can sign in and have upsell info, kept in config
            // order and projected to the fields an offer needs.
            var trialServices = _configManager.AppConfig.GetServicesThat(x => x.CanSignIn).Where(x => x.UpsellInfo != null).Select(s => new
            {
                Name = s.Name,
                LinkUri = s.UpsellInfo.LinkUri,
                ImageUri = s.UpsellInfo.ImageUri,
                Id = s.Id,
                Text = s.UpsellInfo.Text,
            }).ToArray();

            while( _trialIndex < trialServices.Length )
            {
                var trialInfo = trialServices[_trialIndex];
                // An offer is shown only when its service is among the accounts and not signed in.
                // With offers [A, B] and A already signed in, _trialIndex moves to 1 and B is
                // shown.
                if( services.Exists(x => x.ServiceId == trialInfo.Id) && !signedInServices.Exists(x => x.ServiceId == trialInfo.Id ) )
                {
                    await Steps.DelayedAdd(new FtuProgressStep {ImageUri = trialInfo.ImageUri, ProgressText = trialInfo.Text});
                    SetActions(
                            FtuAction.Primary(Strings.Translation.tidal_freetrial_signup_cta,
                                    () => SignUpToTrial(trialInfo.Name, trialInfo.LinkUri)),
                            FtuAction.SecondaryAsync(Strings.Translation.ftu_general_later, SkipTrial));

                    // Returns with the index still on this offer; SkipTrial advances it, and
                    // SignUpToTrial goes straight to the service list.
                    return;
                }
                else
                {
                    _trialIndex++;
                }
            }

            await OnShowServices( );
        }

        private async Task OnShowServices(string serviceTrialSignedUp = null )
        {
            // Adds the free-trial sentence after the intro when a trial name is given; with null
            // the intro is returned unchanged.
            string GetIntroText(string trialName, string introText)
            {
                if( trialName == null )
                {
                    return introText;
                }

                return $"{introText} {string.Format(Strings.Translation.ftu_service_freetrial_intro, serviceTrialSignedUp)}";
            }

            Steps.AddWaiting();
            var services = await _serviceAccounts.GetServiceAccounts();

            if( services.Count == 0 )
            {
                Logger.Debug("Ftu Service Sign Up - No services - stage complete");
                OnStageComplete();
                return;
            }

            var signedInServices = services.Where(s => s.IsSignedIn).ToList();
            var notSignedInCount = services.Count(s => !s.IsSignedIn);

            Logger.Debug($"Total services count:{services.Count} Signed in service count: {signedInServices.Count}, Available for sign in count: {notSignedInCount}");

            if( notSignedInCount == 0 )
            {
                Logger.Debug("Ftu Service Sign Up - No available services - stage complete");
                OnStageComplete();
                return;
            }

            if( signedInServices.Count > 0 )
            {
                Logger.Debug($"Ftu Service Sign Up - {signedInServices.Count} services signed in");
                // Names are joined with a comma and with the localized final-item separator before
                // the last one.
                _services = signedInServices.Select(s => s.Name).Join(", ", $" {Strings.Translation.general_list_finalitemseparator} ");

                var introText = string.Format(Strings.Translation.ftu_service_intro_serviceslinked, _services);

                await Steps.DelayedAdd(
                        FtuProgressStep.CreateAppStep(
                                GetIntroText(trialName: serviceTrialSignedUp,
                                        introText: introText)));
                // When something is already linked, the skip button reads No thanks and goes
                // through OnDontLinkAnother.
                SetActions(CreateActions(services, Strings.Translation.ftu_general_nothanks, OnDontLinkAnother ));
            }
            else
            {
                Logger.Debug("Ftu Service Sign Up - no services signed in");
                await Steps.DelayedAdd(
                        FtuProgressStep.CreateAppStep(
                                GetIntroText(trialName: serviceTrialSignedUp,
                                        introText: Strings.Translation.ftu_service_intro_noserviceslinked)));
                // When nothing is linked yet, the default Later button is used and goes through
                // OnSkip.
                SetActions(CreateActions(services));
            }
        }

        private async Task SkipTrial()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.ftu_general_later));
            Actions.Clear();
            // Moves past the declined offer so the next pass starts with the following one.
            _trialIndex++;

            // Waits one animation delay, then re-runs the listing, which may show the next offer
            // or fall through to the service list.
            await Task.Delay(FtuStepCollection.DefaultAnimationDelayMs);
            await OnSignedInAccountsUpdated();
        }

        private void SignUpToTrial(string serviceName, string signUpUri)
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.tidal_freetrial_signup_cta));
            Actions.Clear();
            // Starts listing the services with the trial name in the intro, and opens the sign-up
            // page without waiting for that listing.
            OnShowServices(serviceName);

            _browserTask.ShowWebPage(signUpUri);
        }

        /// <summary>
        /// Handlers are attached before SignInAction runs, so an outcome raised during the sign-in
        /// still reaches them. First throws if serviceId is no longer among the accounts.
        /// </summary>
        private async void OnServiceSignIn(string serviceId)
        {
            _serviceAccounts.AuthenticationFailure += OnServiceSignInFailed;
            _serviceAccounts.SignedInAccountsUpdated += OnServiceSignInSucceeded;
            _serviceAccounts.AuthenticationCancelled += OnServiceSignInCancelled;

            var services = await _serviceAccounts.GetServiceAccounts();
            _signingInService = services.First(x => x.ServiceId == serviceId);

            Actions.Clear();
            _signingInService.SignInAction();
        }

        private async void OnServiceSignInSucceeded(object sender, List<ServiceAccount> e)
        {
            // Every outcome handler detaches all three handlers, so only the first outcome of each
            // sign-in is acted on.
            _serviceAccounts.AuthenticationFailure -= OnServiceSignInFailed;
            _serviceAccounts.SignedInAccountsUpdated -= OnServiceSignInSucceeded;
            _serviceAccounts.AuthenticationCancelled -= OnServiceSignInCancelled;

            // Built from the account list carried by the event rather than from a fresh fetch.
            _services = e.Where(s => s.IsSignedIn).Select(s => s.Name).Join(", ", " and ");

            Logger.Debug($"{_signingInService.Name} sign in succeeded. Now signed in to {_services}");

            var services = await _serviceAccounts.GetServiceAccounts();
            // True when at least one service is still not signed in, so linking another is offered.
            var canLinkAnother = services.Any(s => !s.IsSignedIn);
            // The name is copied into a local because _signingInService is cleared before the
            // queued main-thread action runs.
            var serviceName = _signingInService.Name;

            _dispatcher.RequestMainThreadAction(async () =>
            {
                Steps.Add(FtuProgressStep.CreateUserStep(string.Format(Strings.Translation.ftu_service_usermsg_signin, serviceName)));
                if( canLinkAnother )
                {
                    await Steps.DelayedAdd(
                            FtuProgressStep.CreateAppStep(string.Format(Strings.Translation.ftu_service_success,
                                    serviceName)));
                    // Yes repeats the service choice through OnLinkAnother; No thanks completes
                    // the stage.
                    SetActions(FtuAction.Primary(Strings.Translation.ftu_general_yes, OnLinkAnother),
                            FtuAction.Secondary(Strings.Translation.ftu_general_nothanks, OnStageComplete));
                }
                else
                {
                    await Steps.DelayedAdd(
                            FtuProgressStep.CreateAppStep(
                                    string.Format(Strings.Translation.ftu_service_success_allservices, serviceName)));
                    // Every account is now signed in, so the stage ends after the success message
                    // with no further choice.
                    OnStageComplete();
                }
            } );
            _signingInService = null;
        }

        private void OnServiceSignInFailed(object sender, AuthenticationFailureEventArgs e)
        {
            _serviceAccounts.AuthenticationFailure -= OnServiceSignInFailed;
            _serviceAccounts.SignedInAccountsUpdated -= OnServiceSignInSucceeded;
            _serviceAccounts.AuthenticationCancelled -= OnServiceSignInCancelled;

            Logger.Debug($"Service sign in failed for {e.ServiceId} {e.ErrorCode}");
            // After the error message, the service buttons are offered again along with the
            // default Later.
            _dispatcher.RequestMainThreadAction(async () =>
            {
                await Steps.DelayedAdd(
                        FtuProgressStep.CreateAppStep(Strings.Translation.ftu_service_unknownerror));

                var services = await _serviceAccounts.GetServiceAccounts();
                var actions = CreateActions(services);
                SetActions(actions);
            });
        }

        private async void OnServiceSignInCancelled(object sender, EventArgs e)
        {
            _serviceAccounts.AuthenticationFailure -= OnServiceSignInFailed;
            _serviceAccounts.SignedInAccountsUpdated -= OnServiceSignInSucceeded;
            _serviceAccounts.AuthenticationCancelled -= OnServiceSignInCancelled;

            var services = await _serviceAccounts.GetServiceAccounts();
            var actions = CreateActions(services);
            // A cancelled sign-in posts no message and only restores the service buttons.
            _dispatcher.RequestMainThreadAction(() => SetActions(actions));
        }

        private async void OnLinkAnother()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.ftu_service_usermsg_linkanother));
            Actions.Clear();

            await Steps.DelayedAdd(
                    FtuProgressStep.CreateAppStep(Strings.Translation.ftu_service_linkanother));

            var services = await _serviceAccounts.GetServiceAccounts();
            var actions = CreateActions(services);
            SetActions(actions);
        }

        private void OnSkip()
        {
            // The echoed Later appears only on first-time use; the stage completes either way.
            if( FtuState.IsFirstTimeUse)
            {
                Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.ftu_general_later));
            }

            OnStageComplete();
        }

        private void OnDontLinkAnother()
        {
            if (FtuState.IsFirstTimeUse)
            {
                Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.ftu_general_nothanks));
            }
            OnStageComplete();
        }

        /// <summary>
        /// Builds one service button per account that is not signed in, in list order, then a
        /// single secondary skip button. Without arguments the skip reads Later and calls OnSkip.
        /// Each lambda captures its own loop variable, so each button signs into its own account.
        /// </summary>
        private FtuAction[] CreateActions(List<ServiceAccount> services, string skipText = null, Action skipAction = null)
        {
            var actions = new List<FtuAction>();

            foreach (var service in services.Where(s => !s.IsSignedIn))
            {
                actions.Add(
                        FtuAction.Service(service.Name, service.Icon,
                                () => OnServiceSignIn(service.ServiceId)));
            }

            actions.Add(FtuAction.Secondary(skipText ?? Strings.Translation.ftu_general_later, skipAction ?? OnSkip));

            return actions.ToArray();
        }
    }
}
