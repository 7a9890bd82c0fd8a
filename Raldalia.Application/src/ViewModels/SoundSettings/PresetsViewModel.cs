/*
 * Shows the sources and presets of one audio device or sound space, and lets the user either
 * switch playback to a source or assign a previously chosen item to a preset slot. Init decides
 * the target device and whether a selection is being assigned; OnAppearing subscribes to device
 * messages and picks a speaker; OnSpeakerSelected seeds AudioSources from cached device info and
 * asks the device for presets and source status. The four message handlers then merge the replies
 * into AudioSources under one semaphore, ignoring messages from any device other than the selected
 * one. OnDisappearing drops the subscriptions so the next appearance starts fresh.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reactive.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Core.Domain;
using Raldalia.Core.Domain.Presets.Model;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Plugins.Messenger;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    /// <summary>
    /// View model for the presets and sources screen; when _objectSelected is set it runs in a
    /// replace mode where tapping a preset stores that selection on the device instead of playing
    /// it.
    /// </summary>
    public class PresetsViewModel : ViewModelBase
    {
        private readonly IRadioPlayer _radioPlayer;
        private readonly IPlayabilityService _playability;
        private readonly IDeviceInformation _deviceInfo;
        private readonly IMvxMessenger _messenger;
        /// <summary>
        /// Lets only one message handler at a time read or rebuild AudioSources, so preset,
        /// source-status, play-data and source updates do not interleave.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1);
        private IAudioDeviceManager _audioDeviceManager;

        /// <summary>
        /// Subscription tokens are kept so OnAppearing can skip resubscribing while a token exists,
        /// and OnDisappearing can dispose them.
        /// </summary>
        private MvxSubscriptionToken _presetsToken;
        private MvxSubscriptionToken _sourcesToken;
        private MvxSubscriptionToken _playDataToken;
        private MvxSubscriptionToken _sourceToken;

        /// <summary>
        /// The list bound to the view; entries are replaced wholesale by ReplaceWith or have their
        /// Active flag toggled in place.
        /// </summary>
        public MvxObservableCollection<RaldaliaAudioSourceInfo> AudioSources { get; set; } = new MvxObservableCollection<RaldaliaAudioSourceInfo>();
        private IDialog _dialog;
        private IPresetCache _presetCache;
        private bool _showSpeakerSelection;
        /// <summary>
        /// Subscription to the device collection's change events, created only when no device was
        /// fixed by Init.
        /// </summary>
        private IDisposable _speakerObservable;

        public PresetsViewModel(IAudioDeviceManager audioDeviceManager, IMvxMessenger messenger, IDialog dialog, IRadioPlayer radioPlayer, IPresetCache presetCache, IPlayabilityService playability, IDeviceInformation deviceInfo)
        {
            _playability = playability;
            _audioDeviceManager = audioDeviceManager;
            _radioPlayer = radioPlayer;
            _dialog = dialog;
            _presetCache = presetCache;
            _deviceInfo = deviceInfo;
            _messenger = messenger;
        }

        public override bool SupportsMiniPlayer => true;

        public IAudioDeviceManager AudioDeviceManager
        {
            get { return _audioDeviceManager; }
            private set { _audioDeviceManager = value; }
        }
        /// <summary>
        /// Item to be stored as a preset; non-null switches the screen into replace mode and
        /// filters sources down to presets.
        /// </summary>
        private object _objectSelected;
        /// <summary>
        /// Target device for every command; each handler ignores messages whose device Id differs
        /// or when this device is not marked IsSelected.
        /// </summary>
        private AudioDevice _audioDevice;
        private string _userProfileId;
        /// <summary>
        /// Set after a preset assignment so the next presets update for this device closes the
        /// screen after a short delay.
        /// </summary>
        private bool _pendingUpdate;
        private bool _asPartOfCreatingPersona;

        public bool ShowSpeakerSelection
        {
            get { return _showSpeakerSelection; }
            private set { SetProperty(ref _showSpeakerSelection, value); }
        }

        /// <summary>
        /// Each read of these properties builds a new command instance around the handler.
        /// </summary>
        public MvxAsyncCommand<object> ChangePresetCommand => new MvxAsyncCommand<object>(OnSourceSelected);

        public MvxCommand<AudioDeviceBase> SpeakerSelectedCommand => new MvxCommand<AudioDeviceBase>(OnSpeakerSelected);

        /// <summary>
        /// Builds the navigation parameters whose member names match Init's arguments; a null MyMix
        /// is replaced by an empty one, and TypeNameHandling.All writes the "$type" entry that
        /// DeserializeSelection later reads back.
        /// </summary>
        public static object GetParameters(string deviceId, MyMix myMix, string userProfileId, bool asPartOfCreatingPersona) => new
        {
            deviceId = deviceId,
            objectJson = JsonConvert.SerializeObject(myMix ?? new MyMix(), Formatting.None, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            }),
            userProfileId = userProfileId,
            asPartOfCreatingPersona = asPartOfCreatingPersona
        };

        /// <summary>
        /// Navigation entry point: a non-null objectJson puts the screen in replace mode, and a
        /// non-empty deviceId fixes the target device and hides the speaker picker.
        /// </summary>
        public void Init(string deviceId, string objectJson, string userProfileId, bool asPartOfCreatingPersona = false)
        {
            _asPartOfCreatingPersona = asPartOfCreatingPersona;

            if (objectJson != null)
            {
                _objectSelected = DeserializeSelection(objectJson);
            }

            if(!string.IsNullOrEmpty(deviceId))
            {
                // Marks only this device as selected, which the message handlers need before they
                // accept updates for it.
                _audioDevice = AudioDeviceManager.GetDeviceById(deviceId);
                UpdateSelectedState(_audioDevice);
                ShowSpeakerSelection = false;
            }
            else
            {
                // Without a fixed device the picker is offered only when at least one device is
                // known; OnAppearing keeps this in step with later changes.
                ShowSpeakerSelection = AudioDeviceManager.Devices.Count > 0;
            }

            _userProfileId = userProfileId;
        }

        /// <summary>
        /// Restores the item passed through GetParameters, returning null if the JSON has no
        /// resolvable "$type" or if the type is not one of DynamicContent, RadioStationGroup,
        /// Playlist or MyMix (or derived from them).
        /// </summary>
        private static object DeserializeSelection(string objectJson)
        {
            // JToken.Parse throws on malformed JSON; a top-level value that is not an object
            // yields a null type name here.
            var typeName = (JToken.Parse(objectJson) as JObject)?.Value<string>("$type");
            var type = typeName != null ? Type.GetType(typeName) : null;

            if (type == null)
            {
                return null;
            }

            var typeInfo = type.GetTypeInfo();
            if (!typeof(DynamicContent).GetTypeInfo().IsAssignableFrom(typeInfo)
                && !typeof(RadioStationGroup).GetTypeInfo().IsAssignableFrom(typeInfo)
                && !typeof(Playlist).GetTypeInfo().IsAssignableFrom(typeInfo)
                && !typeof(MyMix).GetTypeInfo().IsAssignableFrom(typeInfo))
            {
                return null;
            }

            // Auto handling lets nested members that carry their own "$type" be restored as their
            // declared types.
            return JsonConvert.DeserializeObject(objectJson, type, new JsonSerializerSettings {TypeNameHandling = TypeNameHandling.Auto});
        }

        /// <summary>
        /// Each appearance subscribes to device messages and selects a speaker, which in turn
        /// requests presets and source status from the device.
        /// </summary>
        public override async Task OnAppearing()
        {
            await base.OnAppearing();

            // The ?? keeps an existing subscription, so appearing twice without disappearing does
            // not register the handlers twice.
            _presetsToken = _presetsToken ?? _messenger.SubscribeOnMainThread<PresetsMessage>(OnPresetsUpdated);
            _sourcesToken = _sourcesToken ?? _messenger.SubscribeOnMainThread<SourceStatusMessage>(OnSourcesUpdated);
            _playDataToken = _playDataToken ?? _messenger.SubscribeOnMainThread<PlayDataMessage>(OnPlayDataUpdated);
            _sourceToken = _sourceToken ?? _messenger.SubscribeOnMainThread<SourceMessage>(OnSourceUpdated);

            // Stays busy until a presets update for the device is handled, since that handler's
            // finally block clears the flag.
            IsBusy = true;
            // Replace mode shows a different header, which OnSourceSelected resets once the
            // assignment is sent.
            ViewTitle = _objectSelected == null ? Translation.presets_header : Translation.presets_header_replace;

            if (_audioDevice == null)
            {
                // Converts device collection change events into an observable so speakers arriving
                // or leaving after the page opened update the picker and, if nothing is selected
                // yet, trigger an automatic choice.
                _speakerObservable = Observable.FromEventPattern<NotifyCollectionChangedEventHandler, NotifyCollectionChangedEventArgs>(
                        h => AudioDeviceManager.Devices.CollectionChanged += h,
                        h => AudioDeviceManager.Devices.CollectionChanged -= h)
                    .Select(e => e.EventArgs).Subscribe(_ =>
                    {
                        // Collection changes may be raised off the UI thread, so bound properties
                        // are updated on the main thread.
                        InvokeOnMainThread(() =>
                        {
                            ShowSpeakerSelection = AudioDeviceManager.Devices.Count > 0;

                            if (_audioDevice == null)
                            {
                                SetCurrentSelectedSpeaker();
                            }
                        });
                    });

                // Picks an initial speaker right away; the observable only reacts to later
                // collection changes.
                InvokeOnMainThread(() => { SetCurrentSelectedSpeaker(); });
            }
            else
            {
                // With a fixed device, reselecting it clears the list and sends fresh preset and
                // status requests.
                InvokeOnMainThread(() => { OnSpeakerSelected(_audioDevice); });
            }
        }

        /// <summary>
        /// Disposes the subscriptions and nulls the tokens so OnAppearing will subscribe again next
        /// time.
        /// </summary>
        public override Task OnDisappearing()
        {
            _speakerObservable?.Dispose();
            _presetsToken?.Dispose();
            _sourcesToken?.Dispose();
            _playDataToken?.Dispose();
            _sourceToken?.Dispose();

            _presetsToken = null;
            _sourcesToken = null;
            _playDataToken = null;
            _sourceToken = null;

            return base.OnDisappearing();
        }

        /// <summary>
        /// Chooses which speaker to show: the radio player's current device, refreshed from the
        /// manager and widened to its zone entry when it belongs to one, otherwise the first known
        /// device.
        /// </summary>
        private void SetCurrentSelectedSpeaker()
        {
            AudioDeviceBase speaker = _radioPlayer.CurrentDevice;

            if (speaker is AudioDevice audioDevice)
            {
                // Looks the device up again so the instance held by the manager, with its current
                // Zone, is the one used.
                audioDevice = _audioDeviceManager.GetDeviceById(audioDevice.Id);
                
                // This can occur in situations where a new device was set up before this page was revisited
                if(audioDevice == null)
                {
                    speaker = null;
                }
                else if (audioDevice?.Zone != null)
                {
                    // Prefers the manager entry whose Name equals the zone name; if none matches,
                    // the device itself is kept.
                    speaker = _audioDeviceManager.Devices.FirstOrDefault(d => d.Name == audioDevice.Zone) ?? speaker;
                }
            }

            if (speaker == null)
            {
                // Falls back to the first known device; with no devices at all speaker stays null,
                // the cast below stores null, every device is deselected and OnSpeakerSelected
                // does nothing.
                speaker = _audioDeviceManager.Devices.FirstOrDefault();
            }

            if (speaker is SoundSpace soundspace)
            {
                UpdateSelectedState(soundspace);
            }
            else
            {
                _audioDevice = (AudioDevice)speaker;
                UpdateSelectedState(_audioDevice);
            }

            OnSpeakerSelected(speaker);
        }

        /// <summary>
        /// Handles the device's preset list: converts each preset, fills in extra details from the
        /// preset cache and writes them into AudioSources.
        /// </summary>
        private async void OnPresetsUpdated(PresetsMessage message)
        {
            if (_audioDevice != null && message.Device.Id == _audioDevice.Id && _audioDevice.IsSelected)
            {
                await _semaphore.WaitAsync();

                try
                {
                    Logger.Debug("PresetsViewModel - OnPresetsUpdated");

                    // The second argument passes whether replace mode is active.
                    var newDevicePresets = message.Presets.Select(x => PresetInfo.FromDevicePreset(x, _objectSelected != null)).ToList();

                    // An empty preset list leaves AudioSources untouched but still reaches the
                    // finally block.
                    if (newDevicePresets != null && newDevicePresets.Count > 0)
                    {
                        await _presetCache.PopulateAdditionalInfo(newDevicePresets);

                        // Merges presets into the existing entries by matching PresetId to
                        // SourceId; matched entries are rebuilt with the preset's images and text
                        // but keep their Active, Connected, Source and SourceId, unmatched entries
                        // are kept as they are, and presets with no matching entry are not added.
                        // For example, entries with SourceIds 1 to 5 plus an input and presets 1
                        // and 2 yield two rebuilt entries and four unchanged ones.
                        if (AudioSources.Any())
                        {
                            var newSources = new List<RaldaliaAudioSourceInfo>();

                            foreach (var source in AudioSources)
                            {
                                var preset = newDevicePresets.FirstOrDefault(i => i.PresetId == source.SourceId);

                                if (preset != null)
                                {
                                    newSources.Add(new RaldaliaAudioSourceInfo
                                    {
                                        Images = preset.Images,
                                        Title = preset.StationName,
                                        Subtitle = preset.SummaryText,
                                        Preset = preset,
                                        Active = source.Active,
                                        Connected = source.Connected,
                                        Source = source.Source,
                                        SourceId = source.SourceId
                                    });
                                }
                                else
                                {
                                    newSources.Add(source);
                                }
                            }

                            InvokeOnMainThread(() =>
                            {
                                AudioSources.ReplaceWith(newSources);
                            });
                        }
                        else
                        {
                            // With no entries yet, the list is built from presets alone, leaving
                            // Source, SourceId, Active and Connected at their defaults.
                            var newSources = newDevicePresets.Select(item => new RaldaliaAudioSourceInfo
                            {
                                Images = item.Images,
                                Title = item.StationName,
                                Subtitle = item.SummaryText,
                                Preset = item
                            });

                            InvokeOnMainThread(() =>
                            {
                                AudioSources.ReplaceWith(newSources);
                            });
                        }
                    }
                }
                finally
                {
                    _semaphore.Release();
                    // Clears the busy flag set by OnAppearing, OnSpeakerSelected or a preset
                    // assignment once any presets update arrives.
                    IsBusy = false;

                    // After an assignment in replace mode, the first presets reply confirms the
                    // device refreshed its list; the screen waits two seconds so the user sees the
                    // change, then closes.
                    if (_pendingUpdate)
                    {
                        _pendingUpdate = false;
                        await Task.Delay(2000);

                        InvokeOnMainThread(Close);
                    }
                }
            }
        }

        /// <summary>
        /// Marks which entry is playing from channel play data, treating the numeric message Id as
        /// a 1-based position in AudioSources.
        /// </summary>
        private async void OnPlayDataUpdated(PlayDataMessage message)
        {
            if (_audioDevice != null && message.Device.Id == _audioDevice.Id && _audioDevice.IsSelected)
            {
                await _semaphore.WaitAsync();

                try
                {
                    // Ignore any updates which aren't in the channel
                    if (message.Provider != "channel")
                        return;

                    var activePreset = 0;

                    // For Id "3", only the entry at index 2 becomes Active and all others are
                    // cleared.
                    if (int.TryParse(message.Id, out activePreset))
                    {
                        Logger.Debug($"Active preset is {activePreset}");

                        for (var i = 0; i < AudioSources.Count; i++)
                        {
                            AudioSources[i].Active = activePreset == i+1;
                        }
                    }
                    else if(AudioSources.Count >= 5)
                    {
                        for (var i = 0; i < 5; i++)
                        {
                            AudioSources[i].Active = activePreset == i + 1;
                        }
                    }
                }
                finally
                {
                    _semaphore.Release();
                }
            }
        }


        /// <summary>
        /// Reacts to a tap: plays a source or preset in normal mode, or stores the pending
        /// selection on the tapped preset slot in replace mode.
        /// </summary>
        private async Task OnSourceSelected(object selected)
        {
            // Sources whose enum value is below Preset1 are the non-preset inputs, and tapping one
            // that is not connected is ignored.
            if (selected is RaldaliaAudioSourceInfo selectedSource && selectedSource.Source < RaldaliaAudioSource.Preset1 && !selectedSource.Connected)
            {
                // Do nothing if a source is not connected
                return;
            }

            // In normal mode the tapped entry is marked active at once, before any play data
            // confirms it.
            if (_objectSelected == null)
            {
                foreach (var source in AudioSources)
                {
                    source.Active = source == selected;
                }
            }

            if (selected is RaldaliaAudioSourceInfo sourceInfo)
            {
                // Presets
                if (sourceInfo.Source.ToString().Contains("Preset") || sourceInfo.Preset != null)
                {
                    if (_objectSelected == null)
                    {
                        // Both branches switch the device to the entry's source and then play a
                        // preset; entries with preset details use that preset's Id, others use
                        // their own SourceId.
                        if (sourceInfo.Preset != null)
                        {
                            AudioDeviceManager.SendCommand(
                                new SetSourceCommand(sourceInfo.Source),
                                _audioDevice
                            );

                            AudioDeviceManager.SendCommand(
                            PlayChannelDeviceCommand.CreatePlayPresetCommand(sourceInfo.Preset.PresetId),
                            _audioDevice
                            );
                        }
                        else
                        {
                            AudioDeviceManager.SendCommand(
                                new SetSourceCommand(sourceInfo.Source),
                                _audioDevice
                            );

                            AudioDeviceManager.SendCommand(
                                PlayChannelDeviceCommand.CreatePlayPresetCommand(sourceInfo.SourceId),
                                _audioDevice
                            );
                        }

                        // Makes the radio player follow this device if it is not already the
                        // current one.
                        if (_radioPlayer.CurrentDevice?.Id != _audioDevice.Id)
                        {
                            _radioPlayer.SetCurrentDevice(_audioDevice, true);
                        }
                    }
                    else
                    {
                        // Replace mode: the selection is stored on the slot given by SourceId,
                        // presets are re-requested, and the screen leaves replace mode; the
                        // presets reply then closes it through _pendingUpdate.
                        IsBusy = true;

                        await SetPresetOn(_audioDevice, sourceInfo.SourceId, _userProfileId);
                        AudioDeviceManager.SendCommand(new GetPresetsDeviceCommand(), _audioDevice);
                        _objectSelected = null;
                        ViewTitle = Translation.presets_header;
                        _pendingUpdate = true;
                    }
                }
                else if (sourceInfo.Connected)
                {
                    Logger.Debug($"Changing source to {sourceInfo.Source}");

                    AudioDeviceManager.SendCommand(
                        new SetSourceCommand(sourceInfo.Source),
                        _audioDevice
                    );

                    AudioDeviceManager.SendCommand(
                        PlayChannelDeviceCommand.CreatePlayPresetCommand(sourceInfo.SourceId),
                        _audioDevice
                    );

                    if (_radioPlayer.CurrentDevice?.Id != _audioDevice.Id)
                    {
                        _radioPlayer.SetCurrentDevice(_audioDevice, true);
                    }
                }
                else
                {
                    Logger.Debug($"{sourceInfo.Source} source was selected, but it's not connected - ignoring");
                }
            }
        }

        /// <summary>
        /// On Android, when reached while creating a persona, navigates to AllPlayMeViewModel
        /// instead of closing this view.
        /// </summary>
        private void Close()
        {
            if (_deviceInfo.Platform == Platform.Android && _asPartOfCreatingPersona)
            {
                ShowViewModel<AllPlayMeViewModel>();
            }
            else
            {
                base.Close(this);
            }
        }

        /// <summary>
        /// Handles the device's source list; how it is applied depends on whether AudioSources is
        /// empty and whether replace mode is active.
        /// </summary>
        private async void OnSourcesUpdated(SourceStatusMessage message)
        {
            if (_audioDevice != null && message.Device.Id == _audioDevice.Id && _audioDevice.IsSelected)
            {
                await _semaphore.WaitAsync();

                try
                {
                    Logger.Debug("PresetsViewModel - OnSourcesUpdated");

                    // A first fill takes the device's list as is, or only its preset sources in
                    // replace mode.
                    if (AudioSources.Count == 0)
                    {
                        if (_objectSelected == null)
                        {
                            AudioSources.ReplaceWith(message.Sources);
                            return;
                        }

                        if (_objectSelected != null)
                        {
                            AudioSources.ReplaceWith(message.Sources.Where(x => x.Source.ToString().Contains("Preset")));
                            return;
                        }
                    }
                    else
                    {
                        // In normal mode, current preset entries are placed first and followed by
                        // the device's non-preset sources, so the device's list refreshes
                        // connection state for inputs without losing preset details. In replace
                        // mode a non-empty list is left unchanged.
                        if (_objectSelected == null)
                        {
                            // Combine the non-preset sources from the device with the preset sources we already have.
                            // That way any updates to presets will not override any existing preset sources
                            var existingSources = message.Sources.Where(s => !s.Source.ToString().Contains("Preset")).ToList();
                            var presetSources = AudioSources.Where(s => s.Preset != null || s.Source.ToString().Contains("Preset")).ToList();
                            AudioSources.ReplaceWith(presetSources.Concat(existingSources).ToList());
                        }
                    }
                }
                finally
                {
                    _semaphore.Release();
                }
            }
        }

        /// <summary>
        /// When the device switches to a non-preset source, clears the Active flag on the first
        /// five entries, at most as many as exist.
        /// </summary>
        private async void OnSourceUpdated(SourceMessage message)
        {
            if (_audioDevice != null && message.Device.Id == _audioDevice.Id && _audioDevice.IsSelected)
            {
                var source = message.Source;

                await _semaphore.WaitAsync();

                try
                {
                    Logger.Debug("PresetsViewModel - OnSourceUpdated");

                    if (AudioSources.Count > 0 && source < RaldaliaAudioSource.Preset1)
                    {
                        for (var i = 0; i < 5 && i < AudioSources.Count; i++)
                        {
                            AudioSources[i].Active = false;
                        }
                    }
                }
                finally
                {
                    _semaphore.Release();
                }
            }
        }

        /// <summary>
        /// Makes a sound space or a single device the target: clears the list, points the radio
        /// player at it, marks it selected, seeds sources from cached device info and asks the
        /// device for presets and source status; the replies arrive through the message handlers
        /// above.
        /// </summary>
        private void OnSpeakerSelected(AudioDeviceBase selectedSpeaker)
        {
            if (selectedSpeaker is SoundSpace soundspace)
            {
                IsBusy = true;
                // A sound space is driven through one of its member devices, chosen by
                // GetMasterDevice.
                _audioDevice = GetMasterDevice(soundspace);
                AudioSources.Clear();
                // The second argument passes whether the device's current source info reports an
                // external source as active.
                _radioPlayer.SetCurrentDevice(_audioDevice, Raldalia.Core.Domain.Extensions.IsExternalSourceActive(_audioDevice.AudioSourceInfo));
                UpdateSelectedState(soundspace);
                // UpdateSelectedState marked only the sound space, so the master device is flagged
                // separately or every message handler would ignore its replies.
                _audioDevice.IsSelected = true;
                ReplaceAudioSources();
                AudioDeviceManager.SendCommand(new GetPresetsDeviceCommand(), _audioDevice);
                AudioDeviceManager.SendCommand(new GetSourceStatusCommand(), _audioDevice);
            }
            else if (selectedSpeaker is AudioDevice audioDevice)
            {
                IsBusy = true;
                AudioSources.Clear();
                _radioPlayer.SetCurrentDevice(audioDevice, Raldalia.Core.Domain.Extensions.IsExternalSourceActive(audioDevice.AudioSourceInfo));
                _audioDevice = audioDevice;
                UpdateSelectedState(_audioDevice);
                ReplaceAudioSources();
                AudioDeviceManager.SendCommand(new GetPresetsDeviceCommand(), audioDevice);
                AudioDeviceManager.SendCommand(new GetSourceStatusCommand(), audioDevice);
            }
        }

        /// <summary>
        /// Seeds AudioSources from the source info already held on the device, filtered to presets
        /// in replace mode; with no cached info the list stays as it was, empty after
        /// OnSpeakerSelected, until OnSourcesUpdated fills it.
        /// </summary>
        private void ReplaceAudioSources()
        {
            if (_audioDevice.RaldaliaSourceInfo != null)
            {
                if (_objectSelected == null)
                {
                    AudioSources.ReplaceWith(_audioDevice.RaldaliaSourceInfo);
                }
                else if (_objectSelected != null)
                {
                    AudioSources.ReplaceWith(_audioDevice.RaldaliaSourceInfo.Where(x => x.Source.ToString().Contains("Preset")));
                }
            }
        }

        /// <summary>
        /// Stores the pending selection on the preset slot through the playability service overload
        /// for its type, then passes the outcome to HandlePlayabilityResult.
        /// </summary>
        private async Task SetPresetOn(AudioDeviceBase device, int presetNumber, string userProfileId)
        {
            IsBusy = true;
            PlayabilityResult result = null;

            if (_objectSelected is DynamicContent dynamic)
            {
                result = await _playability.SetAsPreset(dynamic, presetNumber, device, userProfileId);
            }
            else if (_objectSelected is RadioStationGroup station)
            {
                result = await _playability.SetAsPreset(station, presetNumber, device, userProfileId);
            }
            else if (_objectSelected is Playlist playlist)
            {
                // Setting a spotify playlist as preset requires a different method
                if (string.Compare(playlist.Service, "spotify", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    AudioDeviceManager.SendCommand(new SetFavouriteDeviceCommand(presetNumber, playlist.Id, playlist.Name, "spotify", null, null), _audioDevice);
                    IsBusy = false;
                    return;
                }
                else
                {
                    result = await _playability.SetAsPreset(playlist, presetNumber, device, userProfileId);
                }
            }

            // For a MyMix or other selection no branch runs, so result is still null when it is
            // passed on.
            IsBusy = false;
            HandlePlayabilityResult(result,null);
        }

        /// <summary>
        /// Keeps at most one speaker flagged: clears IsSelected on every device the manager lists,
        /// then sets it on the given speaker, which may be a sound space not in that list.
        /// </summary>
        private void UpdateSelectedState(AudioDeviceBase speaker)
        {
            foreach (var device in AudioDeviceManager.Devices)
            {
                device.IsSelected = false;
            }

            if (speaker != null)
            {
                speaker.IsSelected = true;
            }
        }

        /// <summary>
        /// Returns the zone member whose GroupState is Master, otherwise the member with the lowest
        /// Id, or null when the zone has no devices.
        /// </summary>
        private AudioDevice GetMasterDevice(SoundSpace soundspace)
        {
            var speakerCollection = AudioDeviceManager.GetDevicesInZone(soundspace.Name);
            return speakerCollection.FirstOrDefault(x => x.GroupState == GroupState.Master) ?? speakerCollection.OrderBy(d => d.Id).FirstOrDefault();
        }
    }
}
