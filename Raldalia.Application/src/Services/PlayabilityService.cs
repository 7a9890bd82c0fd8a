/*
 * Decides whether a playlist, track, dynamic content or radio station can be played or stored as a
 * preset, and then carries it out on a local speaker, on a remote device through the service API,
 * or by opening an external app. The public Play and SetAsPreset methods follow the same path:
 * resolve a target speaker (CheckDevices or CheckForConnectedDevices, then GetAudioDevice), check
 * the service account against that speaker's capabilities (CanPlayCore, then
 * CheckServiceAccounts), and branch to remote playback, the launcher, a speaker-selection screen,
 * or local playback. Local playback and presets ask the API for a playable (CreatePlayable or
 * CreateServicePlayable) and send device commands. What goes into each playable request is held in
 * the shared _playableSetup or _servicePlayableSetup field. The caller assigns it just before the
 * create call, and SetupRequest or SetupServiceRequest invokes it while building the request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Domain.Playables.Api;
using Teltetec.Core.Domain.Playables.Model;
using Raldalia.Application.ViewModels.ChooseSpeaker;
using Raldalia.Application.ViewModels.SoundSettings;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Raldalia.Core.Domain.Details.Model;
using Raldalia.Core.Domain.Presets.Model;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Plugins.Messenger;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Api;
using Teltetec.Core.Domain.SearchBrowse.SearchBrowse.Model;

namespace Raldalia.Application.Services
{
    /// <summary>
    /// Deriving from MvxNavigatingObject gives the service ShowViewModel, which it uses to open the
    /// speaker-choice popups and the presets screen when a device cannot be chosen automatically.
    /// </summary>
    public class PlayabilityService : MvxNavigatingObject, IPlayabilityService
    {
        /// <summary>
        /// Only stores its collaborators; nothing is called here, so the service does no work until
        /// a Play, CanPlay or SetAsPreset call.
        /// </summary>
        public PlayabilityService(IAudioDeviceManager deviceManager, IApi api, IServiceAccounts serviceAccounts, IRadioPlayer radioPlayer, IAppLauncher appLauncher, IDialog dialog, ILauncherMessageStateRepository launcherPromptRepo, IMvxMessenger messenger)
        {
            _deviceManager = deviceManager;
            _api = api;
            _serviceAccounts = serviceAccounts;
            _radioPlayer = radioPlayer;
            _appLauncher = appLauncher;
            _dialog = dialog;
            _launcherRepo = launcherPromptRepo;
            _messenger = messenger;
        }

        /// <summary>
        /// Only the radio player needs asynchronous setup, so the returned task is the player's own
        /// initialisation task.
        /// </summary>
        public Task Initialise()
        {
            return _radioPlayer.Initialise();
        }

        /// <summary>
        /// With forBrowse true the check only asks whether the service is signed in or enabled, and
        /// speaker capabilities are ignored. With false, no device is passed, so GetAudioDevice
        /// falls back to the radio player's current device.
        /// </summary>
        public async Task<PlayabilityResult> CanPlay(Playlist playlist, bool forBrowse)
        {
            return await CanPlayCore(playlist, forBrowse: forBrowse);
        }

        /// <summary>
        /// Synchronous because the dynamic-content check only reads cached account state and never
        /// awaits.
        /// </summary>
        public PlayabilityResult CanPlay(DynamicContent dynamicContent)
        {
            return CanPlayCore(dynamicContent);
        }

        public async Task<PlayabilityResult> CanPlay(ServiceContent serviceContent)
        {
            return await CanPlayCore(serviceContent);
        }

        /// <summary>
        /// Radio stations skip the service account check entirely; only a resolvable speaker is
        /// needed.
        /// </summary>
        public async Task<PlayabilityResult> Play(RadioStationGroup radioStation, AudioDeviceBase device = null, bool allowDeviceSelection = true)
        {
            var (result, audioDevice) = CheckForConnectedDevices(device);
            if (result != PlayabilityResult.ResultOutcome.Ok)
            {
                // Opens the speaker chooser with the station serialized so the choice can be
                // replayed; allowDeviceSelection false suppresses the popup but the failure
                // outcome is still returned.
                HandleDeviceResult(radioStation, allowDeviceSelection: allowDeviceSelection);
                return new PlayabilityResult(result);
            }

            // The lambda captures the station; PlayCore reaches it through CreatePlayable and
            // SetupRequest, which call it after setting DeviceId and UserProfileId.
            _playableSetup = r => r.Content = radioStation;
            return await PlayCore(audioDevice);
        }

        /// <summary>
        /// Steps run in a fixed order: device lookup, account check, remote playback, launcher,
        /// device failure, then local playback. A failed device lookup is therefore held back until
        /// the remote and launcher branches have had their chance, because those do not need a
        /// local speaker.
        /// </summary>
        public async Task<PlayabilityResult> Play(Playlist playlist, AudioDeviceBase device = null, int? startIndex = null, bool allowDeviceSelection = true, ServiceAccount serviceAccount = null)
        {
            // The requiresDevice flag is discarded; here any device failure blocks the local path.
            var (deviceResult, audioDevice) = CheckDevices(device, serviceAccount, out _);

            // audioDevice may be null at this point; CanPlayCore then checks capabilities against
            // the radio player's current device instead.
            var result = await CanPlayCore(playlist, device: audioDevice);
            if (result.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleError(result);
                return result;
            }

            // CheckServiceAccounts can report Ok with no account attached (the default case passes
            // through whatever service the lookup returned), so a missing account is reported
            // separately.
            if (result.ServiceAccount == null)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.InsufficentAccount);
            }

            if (result.ServiceAccount.RemotePlaybackSupported)
            {
                Logger.Debug("Remote playback enabled");
                if (audioDevice == null)
                {
                    // No speaker resolved, so the service's own remote device list decides where
                    // to play, possibly via a popup.
                    return await CheckForRemoteDevices(result, playlist, startIndex);
                }

                // If the caller passed no device but one was picked automatically (exactly one
                // connected device), neither branch runs and the call continues to the launcher or
                // local path. In that case PlayCore sends the remote playback request itself.
                if (device != null && audioDevice != null)
                {
                    return await PlayOnRemoteDevice(playlist, startIndex, FromAudioDevice(audioDevice), result);
                }
            }

            if (!string.IsNullOrEmpty(result.ServiceAccount.Launcher))
            {
                // The playlist Id itself is handed to the app launcher as the URI to open.
                return LaunchExternalApp(playlist.Id, result);
            }

            if (deviceResult != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleDeviceResult(playlist, startIndex, allowDeviceSelection : allowDeviceSelection);
                return new PlayabilityResult(deviceResult);
            }

            // Only content is set; the user profile comes from SetupRequest, which receives null
            // here.
            _playableSetup = r => r.Content = playlist;
            return await PlayCore(audioDevice, result.ServiceAccount, startIndex);
        }

        /// <summary>
        /// Same flow as the playlist overload, except that the first launcher hand-off shows a
        /// one-time confirmation prompt.
        /// </summary>
        public async Task<PlayabilityResult> Play(ServiceContent track, AudioDeviceBase device = null, int? startIndex = null, bool allowDeviceSelection = true, ServiceAccount serviceAccount = null)
        {
            var (deviceResult, audioDevice) = CheckDevices(device, serviceAccount, out _);

            var result = await CanPlayCore(track, device : audioDevice);
            if (result.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleError(result);
                return result;
            }

            if (result.ServiceAccount == null)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.InsufficentAccount);
            }

            if (result.ServiceAccount.RemotePlaybackSupported)
            {
                Logger.Debug("Remote playback enabled");
                if (audioDevice == null)
                {
                    return await CheckForRemoteDevices(result, track, startIndex);
                }

                if (device != null && audioDevice != null)
                {
                    return await PlayOnRemoteDevice(track, startIndex, FromAudioDevice(audioDevice), result);
                }
            }

            if (!string.IsNullOrEmpty(result.ServiceAccount.Launcher))
            {
                // A null load means nothing has been stored yet, so a fresh state makes the prompt
                // appear.
                var state = await _launcherRepo.Load() ?? new LauncherMessageState();
                if (!state.HasSeenTrackMessage)
                {
                    var dialogResult = await _dialog.Confirm(string.Format(Translation.tracklauncher_prompt_header, result.ServiceAccount.Name),
                        string.Format(Translation.tracklauncher_prompt_body, result.ServiceAccount.Name),
                        Translation.general_ok, Translation.general_cancel);

                    // The flag is saved before the answer is checked, so the prompt is shown at
                    // most once even if the user cancels it.
                    state.HasSeenTrackMessage = true;
                    await _launcherRepo.Save(state);
                    if (!dialogResult)
                    {
                        return new PlayabilityResult(PlayabilityResult.ResultOutcome.UserCancelled);
                    }
                }

                return LaunchExternalApp(track.Id, result);
            }

            if (deviceResult != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleDeviceResult(track, startIndex, allowDeviceSelection: allowDeviceSelection);
                return new PlayabilityResult(deviceResult);
            }

            _playableSetup = r => r.Content = track;
            return await PlayCore(audioDevice, result.ServiceAccount, startIndex);
        }

        /// <summary>
        /// Differs from the other Play overloads: the device-failure check honours requiresDevice,
        /// skipRemotePlayback can force the local or launcher path, and the remote branch tests the
        /// caller's device rather than the resolved one.
        /// </summary>
        public async Task<PlayabilityResult> Play(DynamicContent dynamicContent, AudioDeviceBase device = null, ServiceAccount serviceAccount = null, string profileId = null, bool allowDeviceSelection = true, bool skipRemotePlayback = false)
        {
            var (deviceResult, audioDevice) = CheckDevices(device, serviceAccount, out var requiresDevice);

            // The caller's device is passed, not audioDevice; CanPlayCore resolves it again
            // through GetAudioDevice, so a null device again falls back to the current player.
            var result = CanPlayCore(dynamicContent, device: device);
            if (result.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleError(result);
                return result;
            }

            if (result.ServiceAccount == null)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.InsufficentAccount);
            }

            if (result.ServiceAccount.RemotePlaybackSupported && !skipRemotePlayback)
            {
                if (device == null)
                {
                    // Dynamic content has no start index; the profile id travels on to the remote
                    // popup or the service playable request.
                    return await CheckForRemoteDevices(result, dynamicContent, null, profileId: profileId);
                }

                if (device != null && audioDevice != null)
                {
                    // A soundspace passed by the caller has already been resolved to one of its
                    // zone's speakers.
                    return await PlayOnRemoteDevice(dynamicContent, profileId, FromAudioDevice(audioDevice), result);
                }
            }

            if (!string.IsNullOrEmpty(result.ServiceAccount.Launcher))
            {
                // Must be assigned before CreateServicePlayable, because SetupServiceRequest
                // applies it to the request being built.
                _servicePlayableSetup = r => r.Content = dynamicContent;
                // Only whether a playable came back matters here; any failure, including missing
                // tracks, is reported as PlayableCreationFailed.
                var (playableResult, playable) = await CreateServicePlayable(audioDevice, result.ServiceAccount, profileId);
                if (playable != null)
                {
                    // The service playable's Ref, not the content id, is the URI opened for
                    // dynamic content.
                    return LaunchExternalApp(playable.Ref, result);
                }

                return new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableCreationFailed);
            }

            // When the caller's account is remote or launcher based, requiresDevice is false and a
            // missing speaker is not reported here. PlayCore then receives a null device, and
            // CreatePlayable returns PlayableCreationFailed.
            if (requiresDevice && deviceResult != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleDeviceResult(dynamicContent, userProfileId: profileId, allowDeviceSelection: allowDeviceSelection);
                return new PlayabilityResult(deviceResult);
            }

            // Dynamic content also carries the account's ServiceId so the API knows which service
            // to build it from. UserProfileId repeats the value SetupRequest has already set.
            _playableSetup = r =>
            {
                r.Content = dynamicContent;
                r.Service = result.ServiceAccount.ServiceId;
                r.UserProfileId = profileId;
            };
            return await PlayCore(audioDevice, result.ServiceAccount, profileId: profileId);
        }

        /// <summary>
        /// Presets are stored on the speaker with SetFavouriteDeviceCommand; no device selection
        /// popup is used, and a device failure opens the presets screen instead.
        /// </summary>
        public async Task<PlayabilityResult> SetAsPreset(Playlist playlist, int presetNumber, AudioDeviceBase device = null, string userProfileId = null)
        {
            // The device result is checked only after the account and launcher checks, so launcher
            // services work without a speaker.
            var (result, audioDevice) = CheckForConnectedDevices(device);

            var playable = await CanPlayCore(playlist, device: audioDevice);
            if (playable.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleError(playable);
                return playable;
            } 
            
            if (playable.ServiceAccount == null)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.InsufficentAccount);
            }

            if (!string.IsNullOrEmpty(playable.ServiceAccount.Launcher))
            {
                // For launcher accounts no preset is stored; the app is opened on the playlist Id
                // and Ok is returned if it opened.
                return _appLauncher.OpenUri(playlist.Id) ? new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok) : new PlayabilityResult(PlayabilityResult.ResultOutcome.AppNotInstalled, playable.ServiceAccount);
            }

            if (result != PlayabilityResult.ResultOutcome.Ok)
            {
                // The presets screen receives the content as JSON so it can retry the preset once
                // a speaker is available.
                NavigateToPresets(playlist, userProfileId: userProfileId);
                return new PlayabilityResult(result);
            }

            _playableSetup = r =>
            {
                r.Content = playlist;
                r.UserProfileId = userProfileId;
            };
            return await SetPresetCore(audioDevice, presetNumber, userProfileId, playable.ServiceAccount);
        }

        public async Task<PlayabilityResult> SetAsPreset(RadioStationGroup radioStation, int presetNumber, AudioDeviceBase device = null, string userProfileId = null)
        {
            // Radio stations need no account check, so a device failure is handled straight away.
            var (result, audioDevice) = CheckForConnectedDevices(device);
            if (result != PlayabilityResult.ResultOutcome.Ok)
            {
                NavigateToPresets(radioStation, userProfileId: userProfileId);
                return new PlayabilityResult(result);
            }

            _playableSetup = r =>
            {
                r.Content = radioStation;
                r.UserProfileId = userProfileId;
            };
            return await SetPresetCore(audioDevice, presetNumber, userProfileId);
        }

        public async Task<PlayabilityResult> SetAsPreset(DynamicContent dynamicContent, int presetNumber, AudioDeviceBase device = null, string userProfileId = null)
        {
            var (result, audioDevice) = CheckForConnectedDevices(device);

            // The resolved audioDevice is passed here, unlike Play(DynamicContent), which passes
            // the caller's device.
            var playable = CanPlayCore(dynamicContent, device:audioDevice);
            if (playable.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleError(playable);
                return playable;
            }

            if (playable.ServiceAccount == null)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.InsufficentAccount);
            }

            if (!string.IsNullOrEmpty(playable.ServiceAccount.Launcher))
            {
                _servicePlayableSetup = r =>
                {
                    r.Content = dynamicContent;
                };
                // The outcome is dropped; only a returned playable with its Ref leads to opening
                // the app.
                var (_, servicePlayable) = await CreateServicePlayable(audioDevice, playable.ServiceAccount, userProfileId);

                if(servicePlayable != null)
                {
                    return _appLauncher.OpenUri(servicePlayable.Ref) ?
                        new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok) :
                        new PlayabilityResult(PlayabilityResult.ResultOutcome.AppNotInstalled, playable.ServiceAccount);
                }

                return new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableCreationFailed);
            }

            if (result != PlayabilityResult.ResultOutcome.Ok)
            {
                NavigateToPresets(dynamicContent, userProfileId: userProfileId);
                return new PlayabilityResult(result);
            }

            // The preset is stored under the account's ServiceId and the given profile;
            // SetPresetCore passes the same profile id to CreatePlayable as well.
            _playableSetup = r =>
            {
                r.Content = dynamicContent;
                r.Service = playable.ServiceAccount.ServiceId;
                r.UserProfileId = userProfileId;
            };
            return await SetPresetCore(audioDevice, presetNumber, userProfileId, playable.ServiceAccount);
        }

        /// <summary>
        /// Matches the service by ServiceId, so a null serviceId only matches a service whose id is
        /// null. A disabled account gives AccountProblem. A service that cannot sign in, or is
        /// signed in, gives Ok, without an account attached. Anything else, including no match,
        /// gives InsufficentAccount with the (possibly null) service. Example: CanSignIn true and
        /// IsSignedIn false ends in InsufficentAccount.
        /// </summary>
        protected virtual async Task<PlayabilityResult> CheckServiceAccountsForBrowse(string serviceId = null)
        {
            var services = await _serviceAccounts.GetServices();
            var service = services?.FirstOrDefault(x => x.ServiceId == serviceId);
            if (service != null && service.IsAccountDisabled)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.AccountProblem);
            }

            if(service != null && (!service.CanSignIn || service.IsSignedIn))
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok);
            }

            return new PlayabilityResult(PlayabilityResult.ResultOutcome.InsufficentAccount, service);
        }

        /// <summary>
        /// Maps the account lookup's playback state onto a result outcome, always attaching the
        /// account the lookup returned.
        /// </summary>
        protected virtual PlayabilityResult CheckServiceAccounts(bool dynamicPlaylist, string serviceId, AudioDevice device)
        {
            var playbackState = AccountPlaybackState.LacksCapability;
            ServiceAccount service = null;

            var deviceCapabilities = device?.Capabilities;
            // A null device also lands here, so the check proceeds as if the speaker supported
            // http and https.
            if (deviceCapabilities == null || deviceCapabilities.Count == 0)
            {
                Logger.Error("Missing capabilities from speaker.  Assuming http and https");
                deviceCapabilities = new List<string>
                {
                    "http",
                    "https"
                };
            }

            // Dynamic content is not tied to one service, so the serviceId argument is ignored on
            // this branch.
            if (dynamicPlaylist)
            {
                (playbackState, service) = _serviceAccounts.CanPlayDynamicContent(deviceCapabilities);
                Logger.Debug($"Checking service status for dynamic playlist - result: {playbackState}");
            }
            else
            {
                (playbackState, service) = _serviceAccounts.CanPlayServiceContent(serviceId, deviceCapabilities);
                Logger.Debug($"Checking service status for {serviceId} - result: {playbackState}");
            }

            switch (playbackState)
            {
                case AccountPlaybackState.Disabled:
                    return new PlayabilityResult(PlayabilityResult.ResultOutcome.AccountProblem, service);
                case AccountPlaybackState.RequiresSignIn:
                    return new PlayabilityResult(PlayabilityResult.ResultOutcome.RequiresSignIn, service);
                case AccountPlaybackState.LacksCapability:
                    return new PlayabilityResult(PlayabilityResult.ResultOutcome.InsufficentAccount, service);
                case AccountPlaybackState.LacksDynamicPlaybackCapability:
                    return new PlayabilityResult(PlayabilityResult.ResultOutcome.DynamicPlaybackNotSupported, service);
                // Any state not listed, including a playable one, counts as Ok.
                default:
                    return new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok, service);
            }
        }

        /// <summary>
        /// Resolves the device first so the capability check has a speaker to read. forBrowse
        /// switches to the sign-in-only check.
        /// </summary>
        private async Task<PlayabilityResult> CanPlayCore(ServiceContent content, AudioDeviceBase device = null, bool requiresDevice = false, bool forBrowse = false)
        {
            var audioDevice = GetAudioDevice(device);
            var result = forBrowse ? await CheckServiceAccountsForBrowse(content.Service) : CheckServiceAccounts(false, content.Service, audioDevice);

            // With requiresDevice set and no speaker, only launcher-based accounts may proceed,
            // since they play outside any speaker.
            if (audioDevice == null && requiresDevice && !result.ServiceAccount.PlaybackUsesLauncher)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.NoAudioDevices);
            }

            return result;
        }

        private PlayabilityResult CanPlayCore(DynamicContent dynamicContent, AudioDeviceBase device = null, bool requiresDevice = false)
        {
            var audioDevice = GetAudioDevice(device);
            // An empty service id is passed because the dynamic lookup picks its own service.
            var result = CheckServiceAccounts(true, string.Empty, audioDevice);

            if (audioDevice == null && requiresDevice && !result.ServiceAccount.PlaybackUsesLauncher)
            {
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.NoAudioDevices);
            }

            return result;
        }

        /// <summary>
        /// TypeNameHandling.All writes the concrete type into the JSON, so the presets screen can
        /// rebuild the exact Content subtype. deviceId is always sent empty, and a null startIndex
        /// is sent as -1.
        /// </summary>
        private void NavigateToPresets(Content content, int? startIndex = null, string userProfileId = null)
        {
            var mediaId = string.Empty;
            var playableContent = JsonConvert.SerializeObject(content, Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });
            
            ShowViewModel<PresetsViewModel>(new { deviceId = mediaId, objectJson = playableContent, startIndex = startIndex ?? -1, userProfileId = userProfileId });
        }

        /// <summary>
        /// Opens the speaker chooser with the serialized content and start index (null sent as -1).
        /// The profile id goes under the key userProfile. Does nothing when allowDeviceSelection is
        /// false.
        /// </summary>
        private void HandleDeviceResult(Content content, int? startIndex = null, string userProfileId = null, string service = null, bool allowDeviceSelection = true)
        {
            if (!allowDeviceSelection)
            {
                return;
            }

            var playableContent = JsonConvert.SerializeObject(content, Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });
            ShowViewModel<ChooseSpeakerPopupViewModel>(new
            {
                objectJson = playableContent,
                startIndex = startIndex ?? -1,
                userProfile = userProfileId,
                service = service
            });
        }

        /// <summary>
        /// Like HandleDeviceResult, but opens the remote speaker chooser, always, with the
        /// lowercased service name the remote device list came from.
        /// </summary>
        private void HandleRemoteDeviceResult(Content content, int? startIndex = null, string userProfileId = null, string service = null)
        {
            var playableContent = JsonConvert.SerializeObject(content, Formatting.None, new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All });
            ShowViewModel<ChooseRemoteSpeakerPopupViewModel>(new
            {
                objectJson = playableContent,
                startIndex = startIndex ?? -1,
                userProfile = userProfileId,
                service = service
            });
        }

        private void HandleError(PlayabilityResult result)
        {

        }

        /// <summary>
        /// Builds a playable for the device, then either asks the API to play it remotely or sends
        /// a play-station command to the speaker. The returned Ok means the request or command was
        /// sent, not that audio started.
        /// </summary>
        private async Task<PlayabilityResult> PlayCore(AudioDevice audioDevice, ServiceAccount serviceAccount = null, int? startIndex = null, string profileId = null)
        {
            var (result, playable) = await CreatePlayable(audioDevice, profileId);
            if (result.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleError(result);
                // The creation outcome and error are kept, with the caller's account attached for
                // the UI.
                return new PlayabilityResult(result.Outcome, serviceAccount, result.Error);
            }

            // Reached from Play when a remote-capable account has a speaker that was picked
            // automatically. The playable's Id and the speaker's Id go into the remote request.
            if (serviceAccount != null && serviceAccount.RemotePlaybackSupported)
            {
                await _api.MakeRequest<RemotePlaybackApiRequest, bool>(req =>
                {
                    SetupRemotePlaybackRequest(playable.Id, startIndex, audioDevice.Id, serviceAccount.Name, req);
                });
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok, serviceAccount);
            }

            // Raldalia speakers on any source other than WiFi must first be switched to WiFi before
            // a station can be played; other vendors and that source get the command straight away.
            if (audioDevice.Vendor == "RALDALIA" && audioDevice.Source != RaldaliaAudioSource.WiFi)
            {
                // Subscribes before switching source so the WiFi confirmation cannot be missed.
                // The callback disposes the subscription on the first WiFi message and only then
                // sends the play command, so later source messages do nothing. The field keeps the
                // token alive, which a weak subscription needs.
                _sourceChanged = _messenger.Subscribe<SourceMessage>(msg =>
                {
                    if (msg.Source == RaldaliaAudioSource.WiFi)
                    {
                        _sourceChanged?.Dispose();
                        _sourceChanged = null;
                        _deviceManager.SendCommand(PlayChannelDeviceCommand.CreatePlayRadioStationCommand(playable.Id, playable.Name, PresetInfo.DefaultChannelType, string.Empty, startIndex), audioDevice);
                        _radioPlayer.SetCurrentDevice(audioDevice, true);
                    }
                }, MvxReference.Weak);

                // The method returns Ok right after this; the station starts later, from the
                // subscription callback, once the speaker reports WiFi.
                _deviceManager.SendCommand(new SetSourceCommand(RaldaliaAudioSource.WiFi), audioDevice);
            }
            else
            {
                _deviceManager.SendCommand(PlayChannelDeviceCommand.CreatePlayRadioStationCommand(playable.Id, playable.Name, PresetInfo.DefaultChannelType, string.Empty, startIndex), audioDevice);
                _radioPlayer.SetCurrentDevice(audioDevice, true);
            }
            return new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok, serviceAccount);
        }

        /// <summary>
        /// Creates a playable from whatever _playableSetup holds and stores it in slot presetNumber
        /// on the speaker; unlike PlayCore, no source switch happens first.
        /// </summary>
        private async Task<PlayabilityResult> SetPresetCore(AudioDevice audioDevice, int presetNumber, string userProfileId = null, ServiceAccount serviceAccount = null)
        {
            var (result, playable) = await CreatePlayable(audioDevice, userProfileId);
            if (result.Outcome != PlayabilityResult.ResultOutcome.Ok)
            {
                HandleError(result);
                return new PlayabilityResult(result.Outcome, serviceAccount, result.Error);
            }

            _deviceManager.SendCommand(new SetFavouriteDeviceCommand(presetNumber, playable.Id, playable.Name, PresetInfo.DefaultChannelType, null, null), audioDevice);
            return new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok, serviceAccount);
        }

        /// <summary>
        /// The remote device is wrapped in a temporary AudioDevice so SetupServiceRequest can take
        /// its Id. The playable's Ref is then sent as the remote content id with no start index.
        /// </summary>
        private async Task<PlayabilityResult> PlayOnRemoteDevice(DynamicContent dynamicContent, string profileId, RemoteDevice remoteDevice, PlayabilityResult result)
        {
            Logger.Debug($"Remote playback starting on '{remoteDevice.Name}'");
            _servicePlayableSetup = r => r.Content = dynamicContent;
            var playableResult = await CreateServicePlayable(new AudioDevice { Id = remoteDevice.Id, DisplayName = remoteDevice.Name}, result.ServiceAccount, profileId);
            // Item2 is the ServicePlayable; a missing playable or Ref counts as creation failure.
            if (playableResult.Item2?.Ref != null)
            {
                if(await _api.MakeRequest<RemotePlaybackApiRequest, bool>(req => SetupRemotePlaybackRequest(playableResult.Item2.Ref, null, remoteDevice.Id, result.ServiceAccount?.Name, req)))
                {
                    // On success the matching local speaker, if any, becomes the radio player's
                    // current device so the UI follows the remote playback.
                    SetDeviceAsCurrentPlayer(remoteDevice.Name);
                    return new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok);
                }

                // The API answered false, which carries no reason, so Unknown is returned.
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.Unknown);
            }

            return new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableCreationFailed);
        }

        /// <summary>
        /// Service content needs no playable; its own Id is sent directly with the start index.
        /// </summary>
        private async Task<PlayabilityResult> PlayOnRemoteDevice(ServiceContent playlist,int? startIndex, RemoteDevice remoteDevice, PlayabilityResult result)
        {
            Logger.Debug($"Remote playback starting on '{remoteDevice.Name}'");
            if (await _api.MakeRequest<RemotePlaybackApiRequest, bool>(req => SetupRemotePlaybackRequest(playlist.Id, startIndex, remoteDevice.Id, result.ServiceAccount?.Name, req)))
            {
                SetDeviceAsCurrentPlayer(remoteDevice.Name);
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok);
            }

            return new PlayabilityResult(PlayabilityResult.ResultOutcome.Unknown);
        }

        /// <summary>
        /// service must be non-null because ToLower is called on it; the API receives the
        /// lowercased account name.
        /// </summary>
        private void SetupRemotePlaybackRequest(string contentId, int? startIndex, string remoteDeviceId, string service,RemotePlaybackApiRequest req)
        {
            req.RemoteDeviceId = remoteDeviceId;
            req.ContentId = contentId;
            req.Service = service.ToLower();
            req.StartIndex = startIndex;
        }

        /// <summary>
        /// Resolves to one concrete speaker. A null device falls back to the current player, and an
        /// AudioDevice is returned as is. Anything else is treated as a soundspace whose name
        /// selects a zone; the member with the highest FwVersion is used.
        /// </summary>
        private AudioDevice GetAudioDevice(AudioDeviceBase device)
        {
            if (device == null) device = _radioPlayer.CurrentDevice;
            if (device == null) return null;
            if (device is AudioDevice) return device as AudioDevice;

            // An empty zone leaves FirstOrDefault with null, which is logged and returned.
            var audioDevice = _deviceManager.GetDevicesInZone(device.Name).OrderByDescending(d => d.FwVersion).FirstOrDefault();
            if(audioDevice == null)
            {
                Logger.Error($"Soundspace {device.Name} has no device to send command to!");
                return null;
            }

            return audioDevice;
        }

        /// <summary>
        /// Only a concrete AudioDevice triggers the API request; null or a soundspace falls
        /// straight to PlayableCreationFailed. The error callback fills error, which is checked
        /// before the playable: missing tracks first, then any other error (attached to the
        /// result), then a returned playable.
        /// </summary>
        private async Task<(PlayabilityResult, Playable)> CreatePlayable(AudioDeviceBase device, string userProfileId = null)
        {
            if (device is AudioDevice)
            {
                PlayableError error = null;
                var playable = await _api.MakeRequest<CreatePlayableApiRequest, Playable, PlayableError>(req => SetupRequest(req, 
                    device as AudioDevice, userProfileId: userProfileId), err => error = err);

                if (error?.ErrorReason == PlayableError.Reason.PlayableTracksMissing)
                {
                    return (new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableTracksMissing), null);
                }
                if (error != null)
                {
                    return (new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableCreationFailed) { Error = error }, null);
                }

                if (playable != null)
                {
                    return (new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok), playable);
                }
            }

            return (new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableCreationFailed), null);
        }

        /// <summary>
        /// The setup lambda runs last, so it can overwrite DeviceId or UserProfileId set here.
        /// </summary>
        private void SetupRequest(CreatePlayableApiRequest request, AudioDevice device, string userProfileId = null)
        {
            request.DeviceId = device.Id;
            request.UserProfileId = userProfileId;
            _playableSetup?.Invoke(request);
        }

        /// <summary>
        /// Unlike CreatePlayable, the request is always sent; a device that is not an AudioDevice
        /// just gives an empty DeviceId. The error handling order is the same as in CreatePlayable.
        /// </summary>
        private async Task<(PlayabilityResult, ServicePlayable)> CreateServicePlayable(AudioDeviceBase device, ServiceAccount service, string profileId)
        {
            PlayableError error = null;
            var playable = await _api.MakeRequest<CreateServicePlayableApiRequest, ServicePlayable, PlayableError>(req =>
                SetupServiceRequest(req, device as AudioDevice, service: service, profileId: profileId), err => error = err);

            if (error?.ErrorReason == PlayableError.Reason.PlayableTracksMissing)
            {
                return (new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableTracksMissing), null);
            }

            if (error != null)
            {
                return (new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableCreationFailed) { Error = error }, null);
            }

            if (playable != null)
            {
                return (new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok), playable);
            }

            return (new PlayabilityResult(PlayabilityResult.ResultOutcome.PlayableCreationFailed), null);
        }

        private void SetupServiceRequest(CreateServicePlayableApiRequest request, AudioDevice device, ServiceAccount service, string profileId = null)
        {
            request.DeviceId = device?.Id ?? string.Empty;
            // service and its Name must be non-null; the API receives the lowercased name.
            request.Service = service.Name.ToLower();
            request.UserProfileId = profileId;
            _servicePlayableSetup?.Invoke(request);
        }

        /// <summary>
        /// An explicit device is resolved directly. Otherwise exactly one known device must exist:
        /// none gives NoAudioDevices and two or more give MultipleAudioDevices, both with a null
        /// device, and the caller decides whether to show a chooser.
        /// </summary>
        private (PlayabilityResult.ResultOutcome, AudioDevice) CheckForConnectedDevices(AudioDeviceBase device)
        {
            if (device != null)
            {
                return CheckForSoundspaceOrSpeaker(device);
            }

            var devices = _deviceManager.Devices.ToArray();
            if (devices.Length == 0)
            {
                return (PlayabilityResult.ResultOutcome.NoAudioDevices, null);
            }
            if (devices.Length > 1)
            {
                return (PlayabilityResult.ResultOutcome.MultipleAudioDevices, null);
            }

            return CheckForSoundspaceOrSpeaker(devices[0]);

            (PlayabilityResult.ResultOutcome, AudioDevice) CheckForSoundspaceOrSpeaker(AudioDeviceBase d)
            {
                // d is never null here, so GetAudioDevice does not fall back to the current
                // player; a soundspace with no members ends as NoAudioDevices.
                var audioDevice = GetAudioDevice(d);
                if (audioDevice == null)
                {
                    Logger.Debug($"Failed to find audio device '{d.DisplayName}'");
                    return (PlayabilityResult.ResultOutcome.NoAudioDevices, null);
                }
                return (PlayabilityResult.ResultOutcome.Ok, audioDevice);
            }
        }

        /// <summary>
        /// When the URI cannot be opened, the account is attached to AppNotInstalled so the caller
        /// can name the missing app.
        /// </summary>
        private PlayabilityResult LaunchExternalApp(string id, PlayabilityResult result)
        {
            Logger.Debug($"Launching app via '{result.ServiceAccount.Launcher}'");
            return _appLauncher.OpenUri(id) ? 
                new PlayabilityResult(PlayabilityResult.ResultOutcome.Ok) : 
                new PlayabilityResult(PlayabilityResult.ResultOutcome.AppNotInstalled, result.ServiceAccount);
        }

        (PlayabilityResult.ResultOutcome, AudioDevice) CheckDevices(AudioDeviceBase device, ServiceAccount serviceAccount, out bool requiresDevice)
        {
            // Accounts that play remotely or through a launcher need no speaker: a supplied device
            // is still resolved, otherwise (Ok, null) is returned with requiresDevice false. Only
            // the caller-supplied account counts here, not the one CanPlayCore finds later.
            requiresDevice = true;
            var deviceResult = (PlayabilityResult.ResultOutcome.Ok, (AudioDevice)null);
            if (serviceAccount?.RemotePlaybackSupported == true || serviceAccount?.PlaybackUsesLauncher == true)
            {
                requiresDevice = false;
                return device != null ? CheckForConnectedDevices(device) : deviceResult;
            }
            deviceResult = CheckForConnectedDevices(device);

            return deviceResult;
        }

        private async Task<PlayabilityResult> CheckForRemoteDevices(PlayabilityResult result, Content playlist, int? startIndex, string profileId = null)
        {
            // Asks the service for its speaker-type devices only, using the lowercased account
            // name.
            var devices = await _api.MakeRequest<GetRemoteDevicesApiRequest, List<RemoteDevice>>(req =>
            {
                req.Service = result.ServiceAccount.Name.ToLower();
                req.SpeakersOnly = true;
            });
            Logger.Debug($"Remote device count: {devices?.Count}");
            // A null list (devices?.Count is null) fails both tests and ends in the no-devices
            // branch below.
            if (devices?.Count == 1)
            {
                var remoteDevice = devices[0];
                // A single remote device is played on directly only if a local device has the same
                // display name; otherwise the user chooses.
                if(IsKnownRemoteDevice(remoteDevice))
                {
                    Logger.Debug($"Found remote device '{remoteDevice.Name}' in list of devices");
                    // Dynamic content goes through a service playable; any other content is cast
                    // to ServiceContent and sent by Id, so other Content types would throw here.
                    if (playlist is DynamicContent dynamicContent)
                    {
                        return await PlayOnRemoteDevice(dynamicContent, profileId, remoteDevice, result);
                    }

                    return await PlayOnRemoteDevice((ServiceContent)playlist, startIndex, remoteDevice, result);
                }
                else
                {
                    Logger.Debug($"Remote device '{remoteDevice.Name}' not found in list of devices");
                    HandleRemoteDeviceResult(playlist, startIndex, profileId, result.ServiceAccount.Name.ToLower());
                    // One unrecognised device is reported as MultipleAudioDevices, the same as
                    // several.
                    return new PlayabilityResult(PlayabilityResult.ResultOutcome.MultipleAudioDevices);
                }
            }
            else if (devices?.Count > 1)
            {
                Logger.Debug($"Multiple remote devices found");
                HandleRemoteDeviceResult(playlist, startIndex, profileId, result.ServiceAccount.Name.ToLower());
                return new PlayabilityResult(PlayabilityResult.ResultOutcome.MultipleAudioDevices);
            }

            // Reached with zero devices or a null list; the chooser still opens and NoAudioDevices
            // is returned.
            Logger.Debug($"No remote devices found - show speaker selection");
            HandleRemoteDeviceResult(playlist, startIndex, profileId, result.ServiceAccount.Name.ToLower());

            return new PlayabilityResult(PlayabilityResult.ResultOutcome.NoAudioDevices);
        }

        bool IsKnownRemoteDevice(RemoteDevice remoteDevice)
        {
            // Matches by display name against the remote name, not by id; a null device list
            // counts as unknown.
            return _deviceManager.Devices?.Any(x => x.DisplayName == remoteDevice.Name) == true;
        }

        void SetDeviceAsCurrentPlayer(string deviceName)
        {
            // Looks the device up by display name; if none matches, the current player is left
            // unchanged.
            var deviceBase = _deviceManager.Devices?.FirstOrDefault(x => x.DisplayName == deviceName);
            if (deviceBase != null)
            {
                if (deviceBase is SoundSpace soundspace)
                {
                    // A soundspace is replaced by its master speaker, since only a concrete
                    // AudioDevice can become the current player.
                    deviceBase = GetMasterDevice(soundspace);
                }

                if (deviceBase is AudioDevice device)
                {
                    _radioPlayer.SetCurrentDevice(device, true);
                }
            }
        }

        /// <summary>
        /// Copies only Id and DisplayName, so the remote request targets the local speaker's own
        /// Id.
        /// </summary>
        private RemoteDevice FromAudioDevice(AudioDevice audioDevice)
        {
            return new RemoteDevice
            {
                Id = audioDevice.Id,
                Name = audioDevice.DisplayName
            };
        }

        AudioDevice GetMasterDevice(SoundSpace soundspace)
        {
            var devices = _deviceManager.GetDevicesInZone(soundspace.Name);
            // A member whose GroupState is Master wins; without one, the member ordered first by
            // Id is used, and an empty zone gives null.
            return devices.FirstOrDefault(x => x.GroupState == GroupState.Master) ?? devices.OrderBy(d => d.Id).FirstOrDefault();
        }

        private readonly IAudioDeviceManager _deviceManager;
        private readonly IApi _api;
        private readonly IServiceAccounts _serviceAccounts;
        private readonly IRadioPlayer _radioPlayer;
        private readonly IAppLauncher _appLauncher;
        private readonly ILauncherMessageStateRepository _launcherRepo;
        private readonly IDialog _dialog;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Set by each Play or SetAsPreset path just before a playable is created and read in
        /// SetupRequest; it keeps the last assignment between calls.
        /// </summary>
        private Action<CreatePlayableApiRequest> _playableSetup;
        /// <summary>
        /// Same role as _playableSetup, but for service playables, which are used for launcher and
        /// remote dynamic content.
        /// </summary>
        private Action<CreateServicePlayableApiRequest> _servicePlayableSetup;
        /// <summary>
        /// Holds the pending WiFi-source subscription from PlayCore; set to null once that
        /// subscription has fired.
        /// </summary>
        private IDisposable _sourceChanged;
    }
}
