/*
 * Walks the user through speaker setup as a chat of app and user steps, where each tapped action
 * echoes a reply and moves to the next prompt. A search first checks the Wi-Fi configuration for
 * problems. It then subscribes to device discovery, starts discovery, and arms a 30-second
 * timeout. A discovered device cancels that timeout and leads to AirPlay configuration on iOS or
 * to Wi-Fi selection on Android. On Android the chosen network comes back through ReceiveMessage,
 * may need a password, and is joined. The shared fields _wifiPoint, _problem and
 * _setupModeSearchTimeout carry state between these callbacks.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;
using Teltetec.Core.Domain.DeltaModule.Services;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Logging.SendLogs;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.Ftu.Model.Messages;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Platform;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
    public class FtuSpeakerSetupStage : BaseFtuStage, IFtuStage
    {
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IWifiDiscoveryService _wifiDiscovery;
        private readonly IAudioDeviceSetupWorkflow _deviceSetupWorkflow;
        private readonly IDeviceInformation _deviceInfo;
        private readonly IFtuExternalActions _externalActions;
        /// <summary>
        /// Zero before the first Update; after it, Update only reacts to a recorded configuration
        /// problem.
        /// </summary>
        private int _currentPosition;
        /// <summary>
        /// Set from an AudioDeviceWifiSelectedMessage; OnWifiSelected fills in its password and
        /// JoinWifi sends it to the workflow.
        /// </summary>
        private WifiPoint _wifiPoint;
        /// <summary>
        /// Result of the latest problem check, or None when the user chose to go on without fixing;
        /// OnResolveProblem and later Update calls read it.
        /// </summary>
        private ConfigurationProblem _problem;
        /// <summary>
        /// Created anew by each search; a discovered device cancels it so the timeout task returns
        /// without reporting.
        /// </summary>
        private CancellationTokenSource _setupModeSearchTimeout;

        public FtuSpeakerSetupStage(IAudioDeviceManager audioDeviceMan,
                                    IAudioDeviceSetupWorkflow deviceSetupWorkflow,
                                    IWifiDiscoveryService wifiDiscovery,
                                    IDeviceInformation deviceInfo,
                                    IFtuExternalActions externalActions)
        {
            _deviceManager = audioDeviceMan;
            _wifiDiscovery = wifiDiscovery;
            _deviceSetupWorkflow = deviceSetupWorkflow;
            _deviceInfo = deviceInfo;
            _externalActions = externalActions;
        }

        public async Task Update()
        {
            if (_currentPosition == 0)
            {
                _currentPosition++;

                if (FtuState.IsFirstTimeUse)
                {
                    // On first-time use a phone that already knows a speaker skips the whole stage
                    // without asking.
                    if (_deviceManager.Devices.Count > 0)
                    {
                        OnStageComplete();
                    }
                    else
                    {
                        await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_intro));
                        SetActions(
                            FtuAction.PrimaryAsync(Translation.ftu_general_yes, OnStartSetup), 
                            FtuAction.Secondary(Translation.ftu_general_nothanks, OnSkip));
                    }
                }
                else
                {
                    // Outside first-time use there is no intro question; the pairing prompt and
                    // its actions show at once.
                    Steps.Add(FtuProgressStep.CreateAppStep(Translation.ftu_speakersetup_pairing));
                    SetActions(
                        FtuAction.PrimaryAsync(Translation.ftu_speakersetup_pairing_button1, OnContinueSetup),
                        FtuAction.SecondaryAsync(Translation.ftu_speakersetup_pairing_button2, OnSetupModeHelp)
                        );
                }
            }
            else if (_problem != ConfigurationProblem.None)
            {
                // A later Update with a problem still recorded reruns the search in the
                // background, which rechecks the problem and clears it if the user has fixed the
                // setting.
                Task.Run(async () => await OnSearch()).AndLogExceptions();
            }
        }

        /// <summary>
        /// The three message types are tested independently; any other message is ignored.
        /// </summary>
        public override void ReceiveMessage(object message)
        {
            var wifiSelected = message as AudioDeviceWifiSelectedMessage;
            if (wifiSelected != null)
            {
                _wifiPoint = wifiSelected.WifiPoint;
                // Not awaited, so message handling returns at once and exceptions from the Wi-Fi
                // flow go to AndLogExceptions.
                OnWifiSelected().AndLogExceptions();
            }

            if (message is AudioDeviceWifiSetupCancelledMessage)
            {
                OnCancelled();
            }

            if (message is AudioDeviceWifiDeviceLostMessage)
            {
                // A lost device gets its own user text but leads to the same retry-or-cancel
                // choice as a cancel.
                OnCancelled(true);
            }
        }

        private async Task OnStartSetup()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_speaker_usermsg_setupspeaker));
            // Actions are cleared before the delayed app message, so the old buttons can't be
            // tapped again while it is pending.
            Actions.Clear();

            await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speakersetup_pairing));
            SetActions(
                FtuAction.PrimaryAsync(Translation.ftu_speakersetup_pairing_button1, OnContinueSetup),
                FtuAction.SecondaryAsync(Translation.ftu_speakersetup_pairing_button2, OnSetupModeHelp)
            );
        }

        private async Task OnSetupModeHelp()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_speakersetup_pairing_button2));
            Actions.Clear();

            await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speakersetup_helptext));
            SetActions(
                FtuAction.PrimaryAsync(Translation.ftu_speakersetup_help_button1, OnContinueSetup),
                FtuAction.Secondary(Translation.ftu_speakersetup_help_button2, OnSetupLater)
            );
        }

        /// <summary>
        /// Echoes the pairing button text, then searches with the problem check on.
        /// </summary>
        private Task OnContinueSetup()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_speakersetup_pairing_button1));
            return OnSearch();
        }

        private Task OnContinueAfterHelp()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_speakersetup_help_button1));
            return OnSearch();
        }

        /// <summary>
        /// Shared by every "try again" prompt; each retry runs the full search, problem check
        /// included.
        /// </summary>
        private Task OnRetrySetup()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.general_yes));
            return OnSearch();
        }

        /// <summary>
        /// Stops early to prompt on an airplane-mode or avoid-poor-networks problem; any other
        /// result, including a problem value not handled below, falls through to the search.
        /// </summary>
        private async Task OnSearch(bool checkForProblems = true)
        {
            Actions.Clear();
            // Rechecked on every search, so a setting the user has fixed in the meantime is
            // cleared; going on without fixing it searches without the check.
            _problem = checkForProblems ? _wifiDiscovery.CheckForProblems(false) : ConfigurationProblem.None;
            if (_problem != ConfigurationProblem.None)
            {
                if (_problem == ConfigurationProblem.AirplaneMode)
                {
                    await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_airplanemode));
                    SetActions(
                        FtuAction.PrimaryAsync(Translation.general_continue, OnContinueSetup),
                        FtuAction.SecondaryAsync(Translation.ftu_speaker_choice_continuewithoutfixing, () => OnSearch(false)));

                    if (_wifiDiscovery.CanResolveProblem(_problem))
                    {
                        // The fix option is added only when the discovery service says it can
                        // resolve this problem, and index 0 puts it before Continue.
                        Actions.Insert(0, FtuAction.Primary(Translation.ftu_speaker_fixthis, OnResolveProblem));
                    }

                    // The search itself waits until the user picks one of the actions above.
                    return;
                }
                else if (_problem == ConfigurationProblem.AvoidPoorNetworks)
                {
                    await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_smartwifiswitch));
                    SetActions(
                        FtuAction.PrimaryAsync(Translation.general_continue, OnContinueSetup),
                        FtuAction.SecondaryAsync(Translation.ftu_speaker_choice_continuewithoutfixing, () => OnSearch(false)));

                    if (_wifiDiscovery.CanResolveProblem(_problem))
                    {
                        Actions.Insert(0, FtuAction.Primary(Translation.ftu_speaker_fixthis, OnResolveProblem));
                    }

                    return;
                }
            }

            await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_searching));
            await SearchCore();
        }

        /// <summary>
        /// Subscribes before starting discovery so an early device event isn't missed. It returns a
        /// finished task at once, so callers don't wait for discovery or the timeout.
        /// </summary>
        private Task SearchCore()
        {
            _wifiDiscovery.NewDeviceDiscovered += OnDeviceInSetupModeDiscovered;
            _deviceSetupWorkflow.DiscoverAudioDevices();

            _setupModeSearchTimeout = new CancellationTokenSource();
            // The timeout runs unobserved in the background; its outcome only shows through the
            // steps and actions it posts.
            Task.Run(() => SetupNewDeviceTimeout(_setupModeSearchTimeout.Token)).IgnoreResult();

            _deviceManager.Initialise();

            return Task.FromResult(0);
        }

        /// <summary>
        /// Waits 30000 ms, which is 30 seconds. Cancellation means a device was found, so it
        /// returns quietly. Otherwise it ends discovery and reports, then offers a retry.
        /// </summary>
        private async Task SetupNewDeviceTimeout(CancellationToken token)
        {
            try
            {
                await Task.Delay(30000, token);
            }
            catch (OperationCanceledException)
            {
                return;
            }

            // Unsubscribing first stops a device that turns up late from starting setup after the
            // failure message.
            _wifiDiscovery.NewDeviceDiscovered -= OnDeviceInSetupModeDiscovered;
            _wifiDiscovery.StopDiscovery();

            // On first-time use with known speakers, their display names are listed instead of the
            // failure text, and the user is still offered a retry.
            if (FtuState.IsFirstTimeUse && _deviceManager.Devices.Count > 0)
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(string.Format(Translation.ftu_speaker_searchdiscovered, _deviceManager.Devices.Select(x => x.DisplayName).Join(", ", " and "))));
            }
            else
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_setupnewfailed));
            }
            SetActions(
                FtuAction.PrimaryAsync(Translation.ftu_general_yes, OnRetrySetup),
                FtuAction.Secondary(Translation.general_no, OnCancel));
        }

        /// <summary>
        /// The handler is async void, so exceptions after an await here are not seen by any caller.
        /// </summary>
        private async void OnDeviceInSetupModeDiscovered(object sender, AudioDevice device)
        {
            // The timer is cancelled first so the timeout can't report failure for a search that
            // did find a device.
            _setupModeSearchTimeout.Cancel();
            _wifiDiscovery.NewDeviceDiscovered -= OnDeviceInSetupModeDiscovered;
            _deviceSetupWorkflow.DeviceSelected(device);

            if (_deviceInfo.Platform == Platform.iOS)
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(string.Format(Translation.ftu_speaker_airplayfound, device.DisplayName)));
                SetActions(FtuAction.Primary(Translation.general_continue, OnConfigureAirplay));
            }
            else if (_deviceInfo.Platform == Platform.Android)
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(string.Format(Translation.ftu_speaker_selectwifi, device.DisplayName)));

                // The flow resumes in ReceiveMessage when an AudioDeviceWifiSelectedMessage
                // arrives.
                _externalActions.SelectWifi(null);
            }
        }

        private void OnConfigureAirplay()
        {
            Actions.Clear();
            // Removing the handler before adding it keeps a repeated tap from attaching it twice
            // and running completion twice.
            _deviceSetupWorkflow.ConfigurationComplete -= AirplayConfigurationComplete;
            _deviceSetupWorkflow.ConfigurationComplete += AirplayConfigurationComplete;
            _deviceSetupWorkflow.ConfigureAirplay();
        }

        private async void AirplayConfigurationComplete(object sender, bool success)
        {
            Logger.Debug($"AirplayConfigurationComplete: success={success}");
            // The handler detaches itself, so each ConfigureAirplay call gets one result.
            _deviceSetupWorkflow.ConfigurationComplete -= AirplayConfigurationComplete;
            if (success)
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_airplaycomplete));

                // First-time use moves on automatically; otherwise the user confirms with
                // Continue.
                if (FtuState.IsFirstTimeUse)
                {
                    OnStageComplete();
                }
                else
                {
                    SetActions(FtuAction.Primary(Translation.general_continue, OnStageComplete));
                }
            }
            else
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_cancelled));
                SetActions(
                    FtuAction.PrimaryAsync(Translation.ftu_general_yes, OnRetrySetup),
                    FtuAction.Secondary(Translation.general_no, OnSkip));
            }
        }

        private async Task OnWifiSelected()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(_wifiPoint.Name));

            // An open network is joined at once; any other security type first asks for a
            // password.
            if (_wifiPoint.Security == WifiSecurity.None)
            {
                await JoinWifi();
            }
            else
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(string.Format(Translation.ftu_speaker_wifipassword, _wifiPoint.Name)));

                var response = await FtuState.RequestInput(FtuInputType.Text | FtuInputType.Secure, null);

                _wifiPoint.Password = response;

                // Only the length of the password is echoed: an 8-character password shows as 8
                // bullets.
                Steps.Add(FtuProgressStep.CreateUserStep(new string('•', response.Length)));

                await JoinWifi();
            }

        }

        private async Task JoinWifi()
        {
            // Clearing actions before the waiting step stops a second join from being started
            // while UpdateAudioDeviceWifi is running.
            Actions.Clear();
            await Steps.DelayedAdd(FtuProgressStep.CreateWaitingAppStep());
            var success = await _deviceSetupWorkflow.UpdateAudioDeviceWifi(_wifiPoint);

            if (success)
            {
                await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(string.Format(Translation.ftu_speaker_wifisuccess, _wifiPoint.Name)));

                if (FtuState.IsFirstTimeUse)
                {
                    OnStageComplete();
                }
                else
                {
                    SetActions(FtuAction.Primary(Translation.general_continue, OnStageComplete));
                }
            }
            else
            {
                // On failure the workflow's current state decides which failure text to show.
                var result = _deviceSetupWorkflow.CurrentState;

                // A speaker that has left setup mode shows the "no longer found" text rather than
                // the general Wi-Fi failure text.
                if (result == AudioDeviceSetupWorkflow.State.DeviceNoLongerFound)
                {
                    await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_nolongerfound));
                }
                else
                {
                    await Steps.DelayedAdd(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_wififailed));
                }

                SetActions(
                    FtuAction.PrimaryAsync(Translation.ftu_general_yes, OnRetrySetup),
                    FtuAction.Secondary(Translation.general_no, OnCancel));
            }
        }

        /// <summary>
        /// Uses Steps.Add rather than DelayedAdd because it is called synchronously from
        /// ReceiveMessage.
        /// </summary>
        private void OnCancelled(bool deviceLost = false)
        {
            if (deviceLost)
            {
                Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_speaker_devicelost));
            }
            else
            {
                Steps.Add(FtuProgressStep.CreateUserStep(Translation.general_cancel));
            }
            Steps.Add(FtuProgressStep.CreateAppStep(Translation.ftu_speaker_cancelled));
            SetActions(FtuAction.PrimaryAsync(Translation.ftu_general_yes, OnRetrySetup), FtuAction.Secondary(Translation.general_no, OnCancel));
        }

        /// <summary>
        /// OnSkip, OnCancel and OnSetupLater each end the stage and differ only in the reply they
        /// echo.
        /// </summary>
        private void OnSkip()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_general_nothanks));
            OnStageComplete();
        }

        private void OnCancel()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.general_no));
            OnStageComplete();
        }

        private void OnSetupLater()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_speakersetup_help_button2));
            OnStageComplete();
        }

        private void OnLater()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_general_later));
            OnStageComplete();
        }

        private void OnContinue()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.general_continue));
            OnStageComplete();
        }

        private async Task OnSendLogs()
        {
            Steps.Add(FtuProgressStep.CreateUserStep("I'd like to send logs."));
            var logStep = new FtuProgressStep
            {
                IsWaiting = true
            };
            Steps.Add(logStep);
            await Mvx.Resolve<ILogSender>().SendLogsAsync();
            logStep.ProgressText = "Logs have been sent.  Try speaker setup again?";
            logStep.IsWaiting = false;
            SetActions(
                FtuAction.PrimaryAsync("Yes", OnRetrySetup),
                FtuAction.Secondary("No", OnSkip));
        }

        /// <summary>
        /// The prompt's actions stay in place, so after the fix Continue runs OnContinueSetup,
        /// which rechecks the problem.
        /// </summary>
        private void OnResolveProblem()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Translation.ftu_speaker_fixthis));
            _wifiDiscovery.ResolveProblem(_problem);
        }
    }
}
