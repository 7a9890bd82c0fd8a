/*
 * Walks the user through moving a speaker onto a different Wi-Fi network. Update posts an intro
 * with Continue and Cancel on its first call. Continue asks the external actions to pick a
 * network, and the outcome comes back as a message through ReceiveMessage. A chosen network goes
 * to OnWifiSelected, which asks for a password unless the network is open. JoinWifi then sends the
 * network command and removes the device from the manager. A cancel or a lost device offers Yes,
 * which reopens network selection, or No, which cancels the stage.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Services;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Core.Domain.Ftu.Model.Messages;

namespace Raldalia.Core.Domain.Ftu.Model.FtuStages
{
    public class ChangeSpeakerWifiStage : BaseFtuStage, IFtuStage
    {
        private readonly IAudioDeviceManager _deviceManager;
        private readonly IWifiDiscoveryService _wifiDiscovery;
        private readonly IAudioDeviceSetupWorkflow _deviceSetupWorkflow;
        private readonly IDeviceInformation _deviceInfo;
        private readonly IFtuExternalActions _externalActions;
        /// <summary>
        /// Stays 0 until the first Update and is 1 after it, so the intro is posted only once.
        /// </summary>
        private int _currentPosition;
        private Teltetec.Core.Domain.DeltaModule.Model.Configuration.WifiPoint _wifiPoint;

        public ChangeSpeakerWifiStage(IAudioDeviceManager audioDeviceMan, IAudioDeviceSetupWorkflow deviceSetupWorkflow, IWifiDiscoveryService wifiDiscovery, IDeviceInformation deviceInfo, IFtuExternalActions externalActions)
        {
            _deviceManager = audioDeviceMan;
            _wifiDiscovery = wifiDiscovery;
            _deviceSetupWorkflow = deviceSetupWorkflow;
            _deviceInfo = deviceInfo;
            _externalActions = externalActions;
        }

        /// <summary>
        /// Read by OnContinue and JoinWifi, so it must be assigned before Continue is pressed.
        /// </summary>
        public AudioDevice Device { get; set; }

        public Task Update()
        {
            if( _currentPosition == 0 )
            {
                _currentPosition++;

                Steps.Add(FtuProgressStep.CreateAppStep(Strings.Translation.speaker_settings_changewifi_chatintro));
                SetActions(FtuAction.Primary(Strings.Translation.general_continue, OnContinue),
                        FtuAction.Secondary(Strings.Translation.general_cancel, OnCancel));
              
            }

            return Task.FromResult(0);
        }

        public override void ReceiveMessage(object message)
        {
            var wifi = message as AudioDeviceWifiSelectedMessage;
            if (wifi != null)
            {
                _wifiPoint = wifi.WifiPoint;
                // Started without awaiting, so ReceiveMessage returns before the password prompt
                // or the join finishes.
                OnWifiSelected().AndLogExceptions();
            }
            
            if( message is AudioDeviceWifiSetupCancelledMessage )
            {
                OnCancelled();
            }

            if (message is AudioDeviceWifiDeviceLostMessage)
            {
                OnCancelled(true);
            }
        }

        private void OnContinue()
        {
            _externalActions.SelectWifi(Device.Id);
            // No buttons remain until a network-selected, cancelled or device-lost message
            // arrives.
            Actions.Clear();
        }

        private void OnRetry()
        {
            // Echoes the user's yes, then reopens network selection for the same Device.
            Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.general_yes));
            OnContinue();
        }

        private async Task OnWifiSelected()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(_wifiPoint.Name));

            if (_wifiPoint.Security == Teltetec.Core.Domain.DeltaModule.Model.Configuration.WifiSecurity.None)
            {
                await JoinWifi();
            }
            else
            {
                await Steps.DelayedAdd(
                        FtuProgressStep.CreateAppStep(string.Format(Strings.Translation.ftu_speaker_wifipassword,
                                _wifiPoint.Name)));

                try
                {
                    // The input is requested as cancellable, and a cancel arrives as
                    // TaskCanceledException, which the catch below handles like any other cancel.
                    var result = await FtuState.RequestInput(FtuInputType.Text | FtuInputType.Secure | FtuInputType.Cancellable);
                    _wifiPoint.Password = result;
                }
                catch( TaskCanceledException )
                {
                    OnCancelled();
                    return;
                }

                // Masks the password with one dot per character, so an 8-character password shows
                // as eight dots.
                Steps.Add(FtuProgressStep.CreateUserStep(new string('•', _wifiPoint.Password.Length)));
                await JoinWifi();
            }
        }

        private async Task JoinWifi()
        {
            Actions.Clear();

            await Steps.DelayedAdd(FtuProgressStep.CreateWaitingAppStep());

            Logger.Debug($"Switching device '{Device.DisplayName}' onto network '{_wifiPoint.Name}'");

            // Nothing here waits for a reply to the command, and the device is removed from the
            // manager straight after sending.
            _deviceManager.SendCommand(
                    new Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.ConfigureNetworkCommand(_wifiPoint, Teltetec.Core.Domain.DeltaModule.Model.Configuration.WifiConfigurationMethod.OPEN_AP),
                    Device);
            _deviceManager.Remove(Device);

            await Steps.DelayedAdd(
                    FtuProgressStep.CreateAppStep(Strings.Translation.speaker_settings_changewifi_chatfinished));
            // Continue completes the stage, which also flags every step for restoring.
            SetActions(FtuAction.Primary(Strings.Translation.general_continue, OnStageComplete));
        }

        /// <summary>
        /// deviceLost only chooses which user line is echoed. Both paths then offer Yes, which goes
        /// to OnRetry, and No, which cancels the stage.
        /// </summary>
        private void OnCancelled(bool deviceLost = false)
        {
            if (deviceLost)
            {
                Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.ftu_speaker_devicelost));
            }
            else
            {
                Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.general_cancel));
            }
            Steps.Add(FtuProgressStep.CreateAppStep(Strings.Translation.ftu_speaker_cancelled));
            SetActions(FtuAction.Primary(Strings.Translation.ftu_general_yes, OnRetry), FtuAction.Secondary(Strings.Translation.general_no, OnCancel));
        }

        private void OnCancel()
        {
            Steps.Add(FtuProgressStep.CreateUserStep(Strings.Translation.general_no));
            // Raises StageComplete with false after echoing No.
            OnStageCancelled();
        }
    }
}
