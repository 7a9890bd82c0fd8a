/*
 * Picker for speakers reported by a remote service instead of the local device manager. On
 * appearing it fetches the speaker list for the service given in Init; an empty result sets
 * NoRemoteSpeakers. When the wanted speaker is missing, the user can open the external app:
 * dynamic content goes through the playability service, other content is opened as a URI. After a
 * successful launch, CheckLauncherPlayback asks every device the manager returns for its source,
 * and the first one reporting Spotify becomes the current device and the popup closes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;

using MvvmCross.Core.ViewModels;

using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api;

using Raldalia.Application.Services;

using Raldalia.Core.Domain.Strings;

using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;

using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Raldalia.Application.ViewModels.ChooseSpeaker
{
    public class ChooseRemoteSpeakerPopupViewModel : ChooseSpeakerBaseViewModel
    {
        private readonly IAppLauncher _launcher;
        private readonly IMvxMessenger _messenger;
        private readonly IRadioPlayer _player;

        private MvxCommand _deviceNotFoundCommand;
        private MvxAsyncCommand _openExternalAppCommand;
        private bool _noRemoteSpeakers = false;

        /// <summary>
        /// Set only after the launcher opened a URI; until then CheckLauncherPlayback does nothing.
        /// </summary>
        private bool _launcherLaunched = false;
        /// <summary>
        /// Holds the SourceInfoMessage subscription while waiting for a device to report Spotify;
        /// null when not subscribed.
        /// </summary>
        private IDisposable _sourceSubscription;

        public ChooseRemoteSpeakerPopupViewModel(IAudioDeviceManager deviceManager, IPlayabilityService playability, IApi api, IAppLauncher launcher, IMvxMessenger messenger, IRadioPlayer player)
            : base(deviceManager, playability, api)
        {
            _launcher = launcher;
            _messenger = messenger;
            _player = player;
        }

        /// <summary>
        /// Asks for confirmation first; only a confirmed dialog starts OpenExternalApp.
        /// </summary>
        public MvxCommand DeviceNotFoundCommand => _deviceNotFoundCommand ?? (_deviceNotFoundCommand = new MvxCommand(async () => {
            bool confirm = await Dialog.Confirm(Translation.choosespeaker_not_found_title, Translation.choosespeaker_not_found_body, Translation.choosespeaker_open_spotify_button, Translation.general_cancel.ToUpper());
            if (confirm)
            {
                OpenExternalApp();
            }
        }));

        public MvxAsyncCommand OpenExternalAppCommand => _openExternalAppCommand ?? (_openExternalAppCommand = new MvxAsyncCommand(OpenExternalApp));

        public bool NoRemoteSpeakers
        {
            get { return _noRemoteSpeakers; }
            set { SetProperty(ref _noRemoteSpeakers, value); }
        }

        public override async Task OnAppearing()
        {
            await UpdateDevicesListFromRemoteDevices();
            await base.OnAppearing();
        }

        public void CheckLauncherPlayback()
        {
            if (_launcherLaunched)
            {
                // The ?? keeps a single subscription, so repeated calls don't add handlers, while
                // the source query is sent again on each call.
                _sourceSubscription = _sourceSubscription ?? _messenger.Subscribe<SourceInfoMessage>(OnSourceInfoMessageReceived);

                foreach (var device in DeviceManager.GetDevicesExcept(string.Empty))
                {
                    DeviceManager.SendCommand(new GetSourceInfoDeviceCommand(), device);
                }
            }
        }

        private async Task UpdateDevicesListFromRemoteDevices()
        {
            IsBusy = true;
            // Asks the API for the remote devices of the service passed to Init, speakers only.
            var remoteDevices = await _api.MakeRequest<GetRemoteDevicesApiRequest, List<RemoteDevice>>((GetRemoteDevicesApiRequest req) => {
                req.Service = _service;
                req.SpeakersOnly = true;
            });
            IsBusy = false;

            // Null and empty results both take the else branch, which leaves Devices as it was.
            if (remoteDevices?.Count > 0)
            {
                // Each remote device becomes an AudioDevice carrying only its Id and name.
                Devices.ReplaceWith(remoteDevices.Select(d => new AudioDevice { Id = d.Id, DisplayName = d.Name }));
            }
            else
            {
                NoRemoteSpeakers = true;
            }
        }

        private async Task OpenExternalApp()
        {
            var id = string.Empty;
            // Dynamic content is played through the playability service with no device and returns
            // here, so no URI is opened and _launcherLaunched stays false; the finally clears
            // IsBusy even if Play throws.
            if (_objectSelected is DynamicContent contentSelected)
            {
                IsBusy = true;
                id = contentSelected.Id;
                try
                {
                    HandlePlayabilityResult(await _playability.Play(contentSelected, null, null, null, true, true));
                }
                finally
                {
                    IsBusy = false;
                }
                return;
            }
            if (_objectSelected is ServiceContent serviceSelected)
            {
                id = serviceSelected.Id;
            }
            // Reached with an empty id when the selection is neither dynamic nor service content,
            // for example a Track, which reports an Unknown outcome.
            if (string.IsNullOrEmpty(id))
            {
                Logger.Debug("No content ID so couldn't open external app");
                HandlePlayabilityResult(new PlayabilityResult(PlayabilityResult.ResultOutcome.Unknown, null, null));
            }
            else if (_launcher.OpenUri(id))
            {
                _launcherLaunched = true;
                HandlePlayabilityResult(new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok, null, null));
            }
            else
            {
                HandlePlayabilityResult(new PlayabilityResult(PlayabilityResult.ResultOutcome.AppNotInstalled, null, null));
            }
        }

        private void OnSourceInfoMessageReceived(SourceInfoMessage msg)
        {
            // Other sources are ignored and the subscription stays open; the first Spotify report
            // disposes it before switching device, so later reports can't select another device.
            if (msg.AudioSourceInfo.Source == AudioSource.Spotify)
            {
                _sourceSubscription.Dispose();
                _sourceSubscription = null;
                Logger.Debug($"Device '{msg.Device.DisplayName} is playing Spotify content, becoming active device");
                _player.SetCurrentDevice(msg.Device, true);
                Close(this);
            }
        }
    }
}
