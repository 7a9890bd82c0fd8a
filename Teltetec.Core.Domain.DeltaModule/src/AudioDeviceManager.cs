/*
 * Keeps an observable list of audio devices and sound spaces in step with device discovery and
 * incoming device messages, and runs multi-step grouping and stereo-pair operations. The
 * constructor initialises the receivers and subscribes to messenger messages. Found, lost and
 * group-status messages add or remove devices, or fold the devices of one zone into a single
 * SoundSpace entry, while per-setting messages copy values onto AudioDevice objects. Link, Unlink,
 * Rename, LeaveStereoPair and CreateStereoPair pause discovery, send commands, then await a
 * TaskCompletionSource. OnGroupStatusMessage or OnStereoPairMessage completes it once every
 * pending device id has reported the target group state or pair name. All of these operations
 * share one set of fields for this tracking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Platform.Core;
using MvvmCross.Plugins.Messenger;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    /// <summary>
    /// Devices it exposes is observable and therefore bound to UI, so most changes to it are
    /// marshalled through InvokeOnMainThread or main-thread subscriptions inherited from the
    /// dispatching base class.
    /// </summary>
    public class AudioDeviceManager : MvxMainThreadDispatchingObject, IAudioDeviceManager
    {
        private readonly IAudioDeviceCommandSender _commandSender;
        private readonly IAudioDeviceRegister _deviceRegister;
        private readonly IAudioDeviceMessageReceiver _messageReceiver;
        private readonly IStateChangeMessageReceiver _stateChangeReceiver;
        private readonly IAudioDeviceRepository _deviceRepository;
        private readonly IAudioDeviceDiscovery _deviceDiscovery;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// Set by the first Initialise call so that discovery's Search runs only once; later calls
        /// do nothing.
        /// </summary>
        private bool _initialised = false;
        /// <summary>
        /// While true, OnAudioDeviceFound skips the automatic settings request for newly found
        /// devices.
        /// </summary>
        private bool _pairingMode = false;

        /// <summary>
        /// Guards structural changes to Devices made from message handlers and the clear paths.
        /// </summary>
        private readonly object _deviceListsLock = new object();
        /// <summary>
        /// Default list of settings queries sent to a newly found device whose vendor is not the
        /// special vendor string; the same command instances are reused for every device.
        /// </summary>
        private readonly List<AudioDeviceCommand> settingsCommands = new List<AudioDeviceCommand>
        {
            new GetDeviceNameCommand(),
            new GetChannelDeviceCommand(),
            new GetColourDeviceCommand(),
            new GetAllRoomsDeviceCommand(),
            new GetAllEQsDeviceCommand(),
            new GetVolumeDeviceCommand(),
            new GetPowerDeviceCommand(),
            new GetEQDeviceCommand(),
            new GetRoomDeviceCommand(),
            new GetPrivateModeDeviceCommand(),
            new GetFirmwareUpdateModeCommand(),
            new GetWiFiDeviceCommand(),
            new GetSerialNumberCommand(),
            new GetSoftwareVersionCommand(),
            new GetChargingStateCommand(),
            new GetModuleNameDeviceCommand(),
            new GetSourceInfoDeviceCommand(),
            new GetPlayDataCommand(),
            new GetMusicCapabilitiesDeviceCommand(),
            new GetWiFiSSIDCommand(),
            new GetStereoPairInfoDeviceCommand()
        };

        /// <summary>
        /// Request list for the special vendor; it drops the colour, room and private-mode queries
        /// and adds tone, balance, source and display queries.
        /// </summary>
        private readonly List<AudioDeviceCommand> raldaliaSettingsCommands = new List<AudioDeviceCommand>
        {
            new GetDeviceNameCommand(),
            new GetChannelDeviceCommand(),            
            new GetVolumeDeviceCommand(),
            new GetPowerDeviceCommand(),
            new GetWiFiDeviceCommand(),
            new GetSerialNumberCommand(),
            new GetSoftwareVersionCommand(),
            new GetChargingStateCommand(),
            new GetModuleNameDeviceCommand(),
            new GetSourceInfoDeviceCommand(),
            new GetPlayDataCommand(),
            new GetMusicCapabilitiesDeviceCommand(),
            new GetAutoPowerStateCommand(),
            new GetBrightnessCommand(),
            new GetLoudnessCommand(),
            new GetPackageNumberCommand(),
            new GetPositionCommand(),
            new GetBassCommand(),
            new GetTrebleCommand(),
            new GetBalanceCommand(),
            new GetSourceCommand(),
            new GetSourceStatusCommand(),
            new GetEQCommand(),
            new GetFirmwareUpdateModeCommand(),
            new GetWiFiSSIDCommand(),
            new GetStereoPairInfoDeviceCommand()
        };

        /// <summary>
        /// List of tokens for message subscriptions
        /// </summary>
        private List<MvxSubscriptionToken> _messageTokens = new List<MvxSubscriptionToken>();

        // State machine for linking behaviour
        private List<string> _linkedDevices;
        /// <summary>
        /// Completed by the group-status or stereo-pair handler when _linkedDevices empties; null
        /// means no operation is waiting, and the handlers then ignore their tracking step.
        /// </summary>
        private TaskCompletionSource<object> _linkTask;
        /// <summary>
        /// Group state that devices must report to count as done; cleared once all pending devices
        /// have reported it.
        /// </summary>
        private GroupState? _targetGroupState;
        /// <summary>
        /// Pair name, compared case-insensitively, that devices must report while CreateStereoPair
        /// waits for the join to finish.
        /// </summary>
        private string _targetPairName;
        /// <summary>
        /// Serialises the remove-and-check on _linkedDevices in the two handlers, which run on
        /// messenger threads.
        /// </summary>
        private readonly object _linkStateLock = new object();

        /// <summary>
        /// Holds both individual AudioDevice entries and SoundSpace entries; a device that belongs
        /// to a zone is represented only by its zone's SoundSpace.
        /// </summary>
        public ObservableCollection<AudioDeviceBase> Devices { get; } = new ObservableCollection<AudioDeviceBase>();
        /// <summary>
        /// Receivers and the register are initialised before subscribing, and every token goes into
        /// _messageTokens; MvvmCross messenger subscriptions are weak by default, so the list keeps
        /// them alive.
        /// </summary>
        public AudioDeviceManager(IAudioDeviceDiscovery deviceDiscovery,
                                  IAudioDeviceRepository deviceRepository,
                                  IAudioDeviceCommandSender commandSender,
                                  IAudioDeviceRegister deviceRegister,
                                  IAudioDeviceMessageReceiver messageReceiver,
                                  IStateChangeMessageReceiver stateChangeReceiver,
                                  IMvxMessenger messenger)
        {
            _commandSender = commandSender;
            _deviceRegister = deviceRegister;
            _deviceDiscovery = deviceDiscovery;
            _deviceRepository = deviceRepository;
            _messageReceiver = messageReceiver;
            _stateChangeReceiver = stateChangeReceiver;
            _messenger = messenger;

            _messageReceiver.Init();
            _stateChangeReceiver.Init();
            _deviceRegister.Initialise();
            // Found and lost messages are handled on the main thread because they mutate Devices
            // directly, while group and stereo-pair messages arrive on the publishing thread and
            // dispatch only their list changes.
            _messageTokens.Add(_messenger.SubscribeOnMainThread<AudioDeviceFoundMessage>(message => OnAudioDeviceFound(message.Device)));
            _messageTokens.Add(_messenger.SubscribeOnMainThread<AudioDeviceLostMessage>(OnAudioDeviceLost));
            _messageTokens.Add(_messenger.Subscribe<GroupStatusMessage>(OnGroupStatusMessage));
            _messageTokens.Add(_messenger.Subscribe<StereoPairInfoMessage>(OnStereoPairMessage));
            SubscribeToSettingsMessages();
        }

        public void Initialise()
        {
            if (!_initialised)
            {
                _initialised = true;
                Logger.Debug("Scanning for devices");
                // The repository is not cleared here: a speaker already listed from a heartbeat would
                // stay in the list as the old instance while the search stored a new one, which then
                // got the speaker's updates (a rename never reached the list).
                _deviceDiscovery.Search();
            }
        }

        /// <summary>
        /// The flag is set before the receivers are reinitialised and the lists cleared, so devices
        /// found during pairing are listed but not queried for settings.
        /// </summary>
        public void EnterPairingMode()
        {
            _pairingMode = true;
            _deviceRegister.Pause();
            _commandSender.StopEngine();
            ReInitialiseReceivers();
            Clear();
        }

        public void ExitPairingMode()
        {
            // Looks up the temporary setup device by the address in an environment variable,
            // falling back to a fixed address, and removes it from both the repository and the
            // visible list before normal operation resumes.
            var pairingDevice = _deviceRepository.GetDeviceByIpAddress(System.Environment.GetEnvironmentVariable("RALDALIA_SETUP_ADDRESS") ?? "192.168.6.1");
            if (pairingDevice != null)
            {
                _deviceRepository.RemoveDevice(pairingDevice);
                InvokeOnMainThread(() => Devices.Remove(pairingDevice));
            }

            _pairingMode = false;
            _deviceRegister.Resume();
            ReInitialiseReceivers();
        }

        public void ReInitialiseReceivers()
        {
            _commandSender.ReInit();
            _messageReceiver.ReInit();
            _stateChangeReceiver.ReInit();
        }

        /// <summary>
        /// The repository is cleared at once on the calling thread, while Devices is cleared later
        /// on the main thread under the list lock.
        /// </summary>
        public void Clear()
        {
            _deviceRepository.Clear();
            InvokeOnMainThread(() =>
            {
                lock (_deviceListsLock)
                {
                    Devices.Clear();
                }
            });
        }

        /// <summary>
        /// Clearing and the new search both run on the main thread, so the search starts only after
        /// the repository has been emptied.
        /// </summary>
        public void Refresh()
        {
            InvokeOnMainThread(() =>
            {
                Clear();
                _deviceDiscovery.Search();
            });
        }

        public AudioDevice GetDeviceById(string id)
        {
            return _deviceRepository.GetDeviceById(id);
        }

        public AudioDevice[] GetDevicesInZone(string zone)
        {
            return _deviceRepository.GetDevicesInZone(zone);
        }

        public AudioDevice[] GetDevicesExcept(string deviceId)
        {
            return _deviceRepository.GetDevicesExcept(deviceId);
        }

        /// <summary>
        /// Devices with vendor "RALDALIA" get their own request list; every other vendor gets the
        /// default list.
        /// </summary>
        public void RequestDeviceSettings(AudioDevice device)
        {
            if (device.Vendor == "RALDALIA")
            {
                foreach (var command in raldaliaSettingsCommands)
                {
                    _commandSender.SendCommand(command, device);
                }
            }
            else
            {
                foreach (var command in settingsCommands)
                {
                    _commandSender.SendCommand(command, device);
                }
            }
        }

        /// <summary>
        /// Play data is always requested; each other query is sent only when its field still holds
        /// its unset value, such as null, zero power or an Unknown WiFi state.
        /// </summary>
        public void RequestMissingDeviceSettings(AudioDevice device)
        {
            SendCommand(new GetPlayDataCommand(), device);
            if (string.IsNullOrEmpty(device.DisplayName))
            {
                SendCommand(new GetDeviceNameCommand(), device);
            }

            if (device.Vendor == "RALDALIA")
            {
                RequestMissingDeviceSettingsForRaldalia(device);
            }
            else
            {
                RequestMissingDeviceSettingsForZipp(device);
            }

            if (device.Power == 0)
            {
                SendCommand(new GetPowerDeviceCommand(), device);
            }

            if (device.WiFi == WifiSignalState.Unknown)
            {
                SendCommand(new GetWiFiDeviceCommand(), device);
            }

            if (device.SoftwareVersion == null)
            {
                SendCommand(new GetSoftwareVersionCommand(), device);
            }

            if (device.ModuleName == null)
            {
                SendCommand(new GetModuleNameDeviceCommand(), device);
            }
        }

        public void PlayFavourite(string deviceId, int favourite)
        {
            var device = GetDeviceById(deviceId);
            PlayFavourite(device, favourite);
        }

        public void PlayFavourite(AudioDevice device, int favourite)
        {
            _commandSender.SendCommand(device.Ip, device.Port, PlayChannelDeviceCommand.CreatePlayPresetCommand(favourite));
        }

        public void Rename(AudioDevice device, string newName)
        {
            _commandSender.SendCommand(device.Ip, device.Port, new SetDeviceNameCommand(newName));
        }

        /// <summary>
        /// Regroups a sound space under a new name in two waited phases: unlink every member and
        /// wait for Free, then link all members to a new group id and wait for Grouped. The channel
        /// states captured before unlinking are restored afterwards.
        /// </summary>
        public async Task Rename(SoundSpace soundspace, string newName, CancellationToken? cancellationToken = null)
        {
            _deviceDiscovery.Pause();

            var devices = GetDevicesInZone(soundspace.Name);
            // Takes the first device in the zone as master; if the zone has no devices there is
            // nothing to rename, so discovery resumes and no command is sent.
            var masterDevice = devices.FirstOrDefault();
            if (masterDevice == null)
            {
                _deviceDiscovery.Resume();
                return;
            }
            // The stereo pair id and channel states are captured before unlinking, because the
            // unlink may change these device fields through incoming messages.
            var stereoPairId = masterDevice.StereoPairId;
            var channels = devices.ToDictionary(k => k, v => v.ChannelState);

            // The completion source, pending ids and target state are set before the unlink
            // commands go out, so replies that arrive quickly are still matched by
            // OnGroupStatusMessage.
            _linkTask = new TaskCompletionSource<object>();
            _linkedDevices = new List<string>(devices.Select(d => d.Id));
            _targetGroupState = GroupState.Free;

            foreach (var device in devices)
            {
                _commandSender.SendCommand(device.Ip, device.Port, new UnLinkDeviceCommand());
            }

            await WaitForDevicesToMatchTargetCriteria(devices, cancellationToken);

            var random = new Random();
            // The group id joins the new name, the master's serial number, its colour id (empty
            // when no colour is set) and a random integer. For example, "Den", serial "S1" and
            // colour "2" give "Den_S1-2_" followed by the random number.
            var groupId = $"{newName}_{masterDevice.SerialNumber}-{(masterDevice.ColourSetting == null ? string.Empty : masterDevice.ColourSetting.ID)}_{random.Next()}";

            _linkTask = new TaskCompletionSource<object>();
            _linkedDevices = new List<string>(devices.Select(d => d.Id));
            _targetGroupState = GroupState.Grouped;

            foreach (var device in devices)
            {
                _commandSender.SendCommand(device.Ip, device.Port, new LinkDeviceCommand(groupId));
            }

            foreach (var d in devices)
            {
                if (soundspace.IsStereoPair)
                {
                    _commandSender.SendCommand(d.Ip, d.Port, new JoinStereoPairCommand(stereoPairId));
                }
            }

            await WaitForDevicesToMatchTargetCriteria(devices, cancellationToken);

            foreach (var device in devices)
            {
                // Channels are indexed by the device objects captured earlier, so each speaker
                // gets back its own left, right or stereo setting.
                _commandSender.SendCommand(device.Ip, device.Port, new SetChannelDeviceCommand(channels[device]));
            }

            _deviceDiscovery.Resume();
        }

        /// <summary>
        /// Each device is unlinked, taken out of any stereo pair and given balance 17. After the
        /// group states report Free, discovery resumes, and the call returns only when every device
        /// name shows up in the repository again.
        /// </summary>
        public async Task Unlink(AudioDevice[] devices, CancellationToken? cancellationToken = null)
        {
            _deviceDiscovery.Pause();
            _linkTask = new TaskCompletionSource<object>();
            _linkedDevices = new List<string>(devices.Select(d => d.Id));
            _targetGroupState = GroupState.Free;

            foreach (var device in devices)
            {
                _commandSender.SendCommand(device.Ip, device.Port, new UnLinkDeviceCommand());
                _commandSender.SendCommand(device.Ip, device.Port, new LeaveStereoPairCommand());
                _commandSender.SendCommand(device.Ip, device.Port, new SetBalanceCommand(17));
            }

            await WaitForDevicesToMatchTargetCriteria(devices, cancellationToken);
            _deviceDiscovery.Resume();
            await WaitForDevicesToBeDetected(devices, cancellationToken);
        }

        /// <summary>
        /// Before linking, the master leaves any zone or pair. Source devices are detached only if
        /// they have a stereo pair id, and such a device also gets an unlink command when it has a
        /// zone.
        /// </summary>
        public async Task<string> Link(AudioDeviceBase master, AudioDevice[] sourceDevices, string name = null, CancellationToken? cancellationToken = null)
        {
            _deviceDiscovery.Pause();

            var masterDevice = master as AudioDevice;
            if (masterDevice != null)
            {
                if (!string.IsNullOrEmpty(masterDevice.Zone))
                {
                    _commandSender.SendCommand(masterDevice.Ip, masterDevice.Port, new UnLinkDeviceCommand());
                }

                if (!string.IsNullOrEmpty(masterDevice.StereoPairId))
                {
                    _commandSender.SendCommand(masterDevice.Ip, masterDevice.Port, new LeaveStereoPairCommand());
                }
            }

            foreach (var device in sourceDevices.Where(d => !string.IsNullOrEmpty(d.StereoPairId)))
            {
                if (!string.IsNullOrEmpty(device.Zone))
                {
                    _commandSender.SendCommand(device.Ip, device.Port, new UnLinkDeviceCommand());
                }

                if (!string.IsNullOrEmpty(device.StereoPairId))
                {
                    _commandSender.SendCommand(device.Ip, device.Port, new LeaveStereoPairCommand());
                }
            }


            // The completion source and target are prepared before LinkCore sends the link
            // commands; LinkCore itself fills _linkedDevices.
            _linkTask = new TaskCompletionSource<object>();
            _targetGroupState = GroupState.Grouped;
            var zone = LinkCore(master, sourceDevices, name);
            // A SoundSpace master is not an AudioDevice, so in that case only the source devices
            // are waited on.
            var allDevices = masterDevice == null ? sourceDevices : sourceDevices.Union(new[] { masterDevice }).ToArray();
            await WaitForDevicesToMatchTargetCriteria(allDevices, cancellationToken);

            _deviceDiscovery.Resume();
            return zone;
        }

        public async Task LeaveStereoPair(AudioDevice[] devices, CancellationToken? cancellationToken = null)
        {
            _deviceDiscovery.Pause();
            _linkTask = new TaskCompletionSource<object>();
            _linkedDevices = new List<string>(devices.Select(d => d.Id));
            _targetGroupState = GroupState.Free;

            foreach (var device in devices)
            {
                _commandSender.SendCommand(device.Ip, device.Port, new LeaveStereoPairCommand());
            }

            await WaitForDevicesToMatchTargetCriteria(devices, cancellationToken);
            _deviceDiscovery.Resume();
        }

        /// <summary>
        /// Works in two phases: both speakers are first grouped under one zone and waited on until
        /// Grouped, then both are sent the same join-pair command and waited on until each reports
        /// the pair name.
        /// </summary>
        public async Task<string> CreateStereoPair(AudioDevice master, AudioDevice slave, string name = null, bool volumeSync = true, CancellationToken? cancellationToken = null)
        {
            _deviceDiscovery.Pause();
            _linkTask = new TaskCompletionSource<object>();
            _targetGroupState = GroupState.Grouped;

            string soundspaceName = LinkCore(master, new[]
            {
                slave
            }, name);
            var devices = new[]
            {
                master,
                slave
            };

            await WaitForDevicesToMatchTargetCriteria(devices, cancellationToken);

            var rand = new Random();
            // With no name given, a random number from 1 to 999 is used; the upper bound of
            // Random.Next is exclusive.
            name = name ?? $"{rand.Next(1,1000)}";
            var command = new JoinStereoPairCommand(name, volumeSync);
            _linkTask = new TaskCompletionSource<object>();
            // The expected pair name is taken from the command's MessageData instead of the raw
            // name, so the comparison in OnStereoPairMessage matches what the devices were
            // actually sent.
            _targetPairName = command.MessageData;
            _linkedDevices = new List<string>(devices.Select(d => d.Id));

            _commandSender.SendCommand(master.Ip, master.Port, command);
            _commandSender.SendCommand(slave.Ip, slave.Port, command);

            await WaitForDevicesToMatchTargetCriteria(devices, cancellationToken);

            // Set balance to neutral, so that raldalia devices wont "eat" any data given when playing
            _commandSender.SendCommand(master.Ip, master.Port, new SetBalanceCommand(17));
            _commandSender.SendCommand(slave.Ip, slave.Port, new SetBalanceCommand(17));
            _deviceDiscovery.Resume();
            return soundspaceName;
        }

        public void UpdateFavourite(AudioDevice device, int favourite, int id, string name, string channelType, string username, string password)
        {
            _commandSender.SendCommand(device.Ip, device.Port,
                new SetFavouriteDeviceCommand(favourite, id.ToString(), name, channelType, username, password));
        }

        public void UpdateFavourite(string deviceId, int favourite, int id, string name, string channelType, string username, string password)
        {
            var device = GetDeviceById(deviceId);
            UpdateFavourite(device, favourite, id, name, channelType, username, password);
        }

        /// <summary>
        /// Cycles the channel one step and returns the new value: Stereo becomes Left, Left becomes
        /// Right, and Right or any other value becomes Stereo.
        /// </summary>
        public ChannelState SetAudioDeviceChannel(AudioDevice device)
        {
            var newState = ChannelState.Stereo; // i.e. if Left or Right

            if (device.ChannelState == ChannelState.Stereo)
            {
                newState = ChannelState.Left;
            }
            else if (device.ChannelState == ChannelState.Left)
            {
                newState = ChannelState.Right;
            }

            SetAudioDeviceChannel(device, newState);
            return newState;
        }

        public void SetAudioDeviceChannel(AudioDevice device, ChannelState newState)
        {
            _commandSender.SendCommand(device.Ip, device.Port, new SetChannelDeviceCommand(newState));
        }

        public void SendCommand(AudioDeviceCommand command, AudioDevice device)
        {
            _commandSender.SendCommand(command, device);
        }

        public void Remove(AudioDevice device)
        {
            Devices.Remove(device);
            _deviceRepository.RemoveDevice(device);
        }

        /// <summary>
        /// The repository is cleared inside the lock on the calling thread, while the Devices clear
        /// is only queued to the main thread and may run after the lock is released.
        /// </summary>
        private void InvalidateDeviceLists()
        {
            lock (_deviceListsLock)
            {
                Logger.Debug("AudioDeviceManager.InvalidateDeviceLists()");
                InvokeOnMainThread(() => Devices.Clear());
                _deviceRepository.Clear();
            }
        }

        /// <summary>
        /// Each subscription copies one field of a settings message onto the AudioDevice carried by
        /// the message, through UpdateDevice.
        /// </summary>
        private void SubscribeToSettingsMessages()
        {
            _messageTokens.Add(_messenger.Subscribe<DeviceNameMessage>((DeviceNameMessage message) =>
            {
                UpdateDevice(message, (device) => device.DisplayName = message.DeviceName);
            }));
            _messageTokens.Add(_messenger.Subscribe<SerialNumberMessage>((SerialNumberMessage message) =>
            {
                UpdateDevice(message, (device) => device.SerialNumber = message.SerialNumber);
            }));
            _messageTokens.Add(_messenger.Subscribe<VolumeMessage>((VolumeMessage message) =>
            {
                UpdateDevice(message, (device) => device.Volume = message.Volume);
            }));
            _messageTokens.Add(_messenger.Subscribe<PowerMessage>((PowerMessage message) =>
            {
               UpdateDevice(message, (device) => device.Power = message.Power);
            }));
            _messageTokens.Add(_messenger.Subscribe<EQMessage>((EQMessage message) =>
            {
                UpdateDevice(message, (device) => device.SetCurrentEQ(message.SettingId));
            }));
            _messageTokens.Add(_messenger.Subscribe<RoomMessage>((RoomMessage message) =>
            {
                UpdateDevice(message, (device) => device.SetCurrentRoom(message.SettingId));
            }));
            _messageTokens.Add(_messenger.Subscribe<ColourMessage>((ColourMessage message) =>
            {
                UpdateDevice(message, (device) => device.ColourSetting = message.Setting);
            }));
            _messageTokens.Add(_messenger.Subscribe<PrivateModeMessage>((PrivateModeMessage message) =>
            {
                UpdateDevice(message, (device) => device.PrivateMode = message.IsPrivate);
            }));
            _messageTokens.Add(_messenger.Subscribe<FirmwareUpdateModeMessage>((FirmwareUpdateModeMessage message) =>
            {
                UpdateDevice(message, (device) => device.FirmwareAutoUpdate = message.AutoUpdate);
            }));
            _messageTokens.Add(_messenger.Subscribe<WiFiMessage>((WiFiMessage message) =>
            {
                UpdateDevice(message, (device) => device.WiFiInfo = message.WiFiInfo);
            }));
            _messageTokens.Add(_messenger.Subscribe<SoftwareVersionMessage>((SoftwareVersionMessage message) =>
            {
                UpdateDevice(message, (device) => device.SoftwareVersion = message.SoftwareVersion);
            }));
            _messageTokens.Add(_messenger.Subscribe<ChargingStateMessage>((ChargingStateMessage message) =>
            {
                UpdateDevice(message, (device) => device.ChargingState = message.ChargingState);
            }));
            _messageTokens.Add(_messenger.Subscribe<ModuleNameMessage>((ModuleNameMessage message) =>
            {
                UpdateDevice(message, (device) => device.ModuleName = message.DeviceModel);
            }));
            _messageTokens.Add(_messenger.Subscribe<AllRoomsMessage>((AllRoomsMessage message) =>
            {
                UpdateDevice(message, (device) => device.AvailableRoomSettings = message.Settings);
            }));
            _messageTokens.Add(_messenger.Subscribe<AllEQsMessage>((AllEQsMessage message) =>
            {
                UpdateDevice(message, (device) => device.AvailableEQSettings = message.Settings);
            }));
            _messageTokens.Add(_messenger.Subscribe<SourceInfoMessage>((SourceInfoMessage message) =>
            {
                UpdateDevice(message, (device) => device.AudioSourceInfo = message.AudioSourceInfo);
            }));
            _messageTokens.Add(_messenger.Subscribe<SourceChangedMessage>((SourceChangedMessage message) =>
            {
                UpdateDevice(message, (device) => UpdateAudioSource(device, message));
            }));
            _messageTokens.Add(_messenger.Subscribe<ChannelChangedMessage>((ChannelChangedMessage message) =>
            {
                UpdateDevice(message, (device) => device.ChannelState = message.Channel);
            }));
            _messageTokens.Add(_messenger.Subscribe<PlayDataMessage>((PlayDataMessage message) =>
            {
                UpdateDevice(message, (device) => device.PlayingTrackData = ConstructTrack(message));
            }));
            _messageTokens.Add(_messenger.Subscribe<PlayStateChangedMessage>((PlayStateChangedMessage message) =>
            {
                UpdateDevice(message, (device) => device.PlayingState = ConvertPlayingState(message.PlayerState));
            }));
            _messageTokens.Add(_messenger.Subscribe<MusicCapabilitiesMessage>((MusicCapabilitiesMessage message) =>
            {
                UpdateDevice(message, (device) => device.Capabilities = message.Capabilities);
            }));
            _messageTokens.Add(_messenger.Subscribe<BassMessage>((BassMessage message) =>
            {
                UpdateDevice(message, (device) => device.Bass = message.Bass);
            }));
            _messageTokens.Add(_messenger.Subscribe<TrebleMessage>((TrebleMessage message) =>
            {
                UpdateDevice(message, (device) => device.Treble = message.Treble);
            }));
            _messageTokens.Add(_messenger.Subscribe<LoudnessMessage>((LoudnessMessage message) =>
            {
                UpdateDevice(message, (device) => device.AdaptiveLoudness = message.Adaptive);
            }));
            _messageTokens.Add(_messenger.Subscribe<BrightnessMessage>((BrightnessMessage message) =>
            {
                UpdateDevice(message, (device) => device.Brightness = message.Brightness);
            }));
            _messageTokens.Add(_messenger.Subscribe<AutoPowerStateMessage>((AutoPowerStateMessage message) =>
            {
                UpdateDevice(message, (device) => device.AutoPowerOff = message.AutoPowerOff);
            }));
            _messageTokens.Add(_messenger.Subscribe<PositionMessage>((PositionMessage message) =>
            {
                UpdateDevice(message, (device) => device.AdaptivePosition = message.Adaptive);
            }));
            _messageTokens.Add(_messenger.Subscribe<BalanceMessage>((BalanceMessage message) =>
            {
                UpdateDevice(message, (device) => device.Balance = message.Balance);
            }));
            _messageTokens.Add(_messenger.Subscribe<PackageNumberMessage>((PackageNumberMessage message) =>
            {
                UpdateDevice(message, (device) => device.PackageNumber = message.PackageNumber);
            }));
            _messageTokens.Add(_messenger.Subscribe<SourceMessage>((SourceMessage message) =>
            {
                UpdateDevice(message, (device) => device.Source = message.Source);
            }));
            _messageTokens.Add(_messenger.Subscribe<SourceStatusMessage>((SourceStatusMessage message) =>
            {
                UpdateDevice(message, (device) => device.RaldaliaSourceInfo = message.Sources);
            }));
            // The EQ message from the nested Raldalia namespace carries only a raw value, which is
            // wrapped in a new EQSetting holding just the ID.
            _messageTokens.Add(_messenger.Subscribe<Messages.Raldalia.EQMessage>((Messages.Raldalia.EQMessage message) =>
            {
                UpdateDevice(message, (device) => device.EQ = new EQSetting() {ID = message.EQ});
            }));
            _messageTokens.Add(_messenger.Subscribe<WiFiSSIDMessage>((WiFiSSIDMessage message) =>
            {
                UpdateDevice(message, (device) => device.SSID = message.SSID);
            }));
            // StereoPairInfoMessage is also handled by OnStereoPairMessage from the constructor,
            // so each message both updates the device and feeds the pair-tracking wait.
            _messageTokens.Add(_messenger.Subscribe<StereoPairInfoMessage>((StereoPairInfoMessage message) =>
            {
                UpdateDevice(message, (device) => UpdateStereoPairId(device, message));
            }));
        }

        /// <summary>
        /// The source info object is created on demand, so a source change that arrives before the
        /// full source info is still recorded.
        /// </summary>
        private void UpdateAudioSource(AudioDevice device, SourceChangedMessage message)
        {
            if (device.AudioSourceInfo == null)
            {
                device.AudioSourceInfo = new AudioSourceInfo();
            }

            device.AudioSourceInfo.Source = message.AudioSource;
        }

        /// <summary>
        /// Only paired reports act: the SoundSpace named after the device's zone is flagged as a
        /// stereo pair and the pair name is stored. An unpaired report leaves StereoPairId
        /// unchanged.
        /// </summary>
        private void UpdateStereoPairId(AudioDevice device, StereoPairInfoMessage message)
        {
            if (message.IsPaired)
            {
                var soundspace = Devices.FirstOrDefault(d => d.Name == device.Zone) as SoundSpace;
                if (soundspace != null)
                {
                    soundspace.IsStereoPair = true;
                }

                device.StereoPairId = message.PairName;
            }
        }

        /// <summary>
        /// Messages whose Device is null are dropped, so updates for devices the receivers could
        /// not resolve are ignored.
        /// </summary>
        private void UpdateDevice<TMessage>(TMessage message, Action<AudioDevice> updateListAction) where TMessage : AudioDeviceMessageBase
        {
            if (message.Device != null)
            {
                updateListAction(message.Device);
            }
        }

        /// <summary>
        /// A device that is still in a zone and not Free triggers a full Refresh instead of a
        /// single removal.
        /// </summary>
        private void OnAudioDeviceLost(AudioDeviceLostMessage message)
        {
            if (!string.IsNullOrEmpty(message.Device.Zone) && message.Device.GroupState != GroupState.Free)
            {
                // This means we've lost a group...because one of the Sound Zones will break if you lose the audio stream or it gets shut down.
                // At the moment, our "soundspace" is just the master because we don't take endpoints, so when those get lost, the "soundspace" device
                // gets removed so we need to repopulate
                Refresh();
                return;
            }

            lock (_deviceListsLock)
            {
                Devices.Remove(message.Device);
            }
        }

        /// <summary>
        /// A device that has no zone, or whose group state is not Slave, Master or Grouped, is
        /// listed on its own. Otherwise the device and every listed AudioDevice in the same zone
        /// are replaced by one SoundSpace for the zone. fromGroupChange suppresses the settings
        /// request for devices that are only changing group.
        /// </summary>
        private void OnAudioDeviceFound(AudioDevice device, bool fromGroupChange = false)
        {
            Logger.Debug($"Device found: {device.Name} [{device.Ip}]");
            lock (_deviceListsLock)
            {
                try
                {
                    if (string.IsNullOrEmpty(device.Zone) ||
                        (device.GroupState != GroupState.Slave && device.GroupState != GroupState.Master && device.GroupState != GroupState.Grouped))
                    {
                        if (!Devices.Contains(device))
                        {
                            Logger.Debug($"Adding device: {device.Name} [{device.Ip}]");
                            Devices.Add(device);
                        }
                    }
                    else
                    {
                        // Remove normal devices, as they are in a zone, i.e. either master, slave or grouped
                        if (Devices.Contains(device))
                        {
                            Logger.Debug($"Removing soundspace device: {device.Name} [{device.Ip}]");
                            Devices.Remove(device);
                        }

                        // The SoundSpace is flagged as a stereo pair when the device carries a
                        // non-empty StereoPairId.
                        var space = new SoundSpace(device.Zone, !string.IsNullOrEmpty(device.StereoPairId));

                        if (!Devices.Contains(space))
                        {
                            Devices.Add(space);
                            // ToArray takes a snapshot of the matching devices, because Devices is
                            // modified inside the loop.
                            foreach (var d in Devices.Where(d => d is AudioDevice).Cast<AudioDevice>()
                                                     .Where(d => d.Zone == device.Zone)
                                                     .ToArray())
                            {
                                Logger.Debug($"Removing device as it is in a soundspace: {d.Name} [{d.Ip}]");
                                Devices.Remove(d);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while updating the list is only logged, so one bad device does
                    // not stop the message handler.
                    Logger.Debug(ex.ToString());
                }
            }

            if (!_pairingMode && !fromGroupChange)
            {
                // Settings requests are sent on a background task so the main-thread handler is
                // not held up by one command per setting.
                Task.Run(() => RequestDeviceSettings(device));
            }
        }

        /// <summary>
        /// A missing or empty title yields a null track, which clears the playing track data on the
        /// device.
        /// </summary>
        private Track ConstructTrack(PlayDataMessage message)
        {
            if (string.IsNullOrEmpty(message?.Title))
            {
                return null;
            }

            return message.AsTrack();
        }

        /// <summary>
        /// Only Playing maps to Playing; every other player state is treated as NotPlaying.
        /// </summary>
        private PlayingState ConvertPlayingState(PlayerState playerState)
        {
            if (playerState == PlayerState.Playing)
            {
                return PlayingState.Playing;
            }

            return PlayingState.NotPlaying;
        }

        /// <summary>
        /// Non-vendor branch: asks for EQ, room, colour and the available room and EQ lists only
        /// when each is still null.
        /// </summary>
        private void RequestMissingDeviceSettingsForZipp(AudioDevice device)
        {
            if (device.EQ == null)
            {
                SendCommand(new GetEQDeviceCommand(), device);
            }

            if (device.RoomSetting == null)
            {
                SendCommand(new GetRoomDeviceCommand(), device);
            }

            if (device.ColourSetting == null)
            {
                SendCommand(new GetColourDeviceCommand(), device);
            }

            if (device.AvailableRoomSettings == null)
            {
                SendCommand(new GetAllRoomsDeviceCommand(), device);
            }

            if (device.AvailableEQSettings == null)
            {
                SendCommand(new GetAllEQsDeviceCommand(), device);
            }
        }

        /// <summary>
        /// For the special vendor, -1 in Bass, Treble or Balance and Unknown in Source are the
        /// values this code treats as not yet received.
        /// </summary>
        private void RequestMissingDeviceSettingsForRaldalia(AudioDevice device)
        {
            if (device.Brightness == null)
            {
                SendCommand(new GetBrightnessCommand(), device);
            }

            if (device.PackageNumber == null)
            {
                SendCommand(new GetPackageNumberCommand(), device);
            }

            if (device.Bass == -1)
            {
                SendCommand(new GetBassCommand(), device);
            }

            if (device.Treble == -1)
            {
                SendCommand(new GetTrebleCommand(), device);
            }

            if (device.Balance == -1)
            {
                SendCommand(new GetBalanceCommand(), device);
            }

            if (device.Source == RaldaliaAudioSource.Unknown)
            {
                SendCommand(new GetSourceCommand(), device);
            }

            if (device.RaldaliaSourceInfo == null)
            {
                SendCommand(new GetSourceStatusCommand(), device);
            }

            if (device.EQ == null)
            {
                SendCommand(new GetEQCommand(), device);
            }
        }

        /// <summary>
        /// Returns the zone id that the sources are linked to and rebuilds _linkedDevices with
        /// every device sent a link command. An AudioDevice master gets a new zone id and is linked
        /// too; a SoundSpace master contributes its existing Name as the zone id.
        /// </summary>
        private string LinkCore(AudioDeviceBase master, AudioDevice[] sourceDevices, string name = null)
        {
            _linkedDevices = new List<string>();
            string zoneId = null;
            if (master is AudioDevice)
            {
                var masterDevice = master as AudioDevice;

                var random = new Random();
                // With no name given, the name becomes "LINK " plus the master's display name.
                name = name ?? $"LINK {masterDevice.DisplayName}";
                // Same id shape as in Rename, but a missing colour becomes "0000". For example,
                // "LINK Kitchen", serial "S1" and colour "3" give "LINK Kitchen_S1-3_" followed by
                // a random number.
                zoneId = $"{name}_{masterDevice.SerialNumber}-{(masterDevice.ColourSetting == null ? "0000" : masterDevice.ColourSetting.ID)}_{random.Next()}";
                _commandSender.SendCommand(masterDevice.Ip, masterDevice.Port, new LinkDeviceCommand(zoneId));
                _linkedDevices.Add(masterDevice.Id);
            }
            else if (master is SoundSpace)
            {
                zoneId = ((SoundSpace)master).Name;
            }

            foreach (var device in sourceDevices)
            {
                _commandSender.SendCommand(device.Ip, device.Port, new LinkDeviceCommand(zoneId));
                _linkedDevices.Add(device.Id);
            }

            return zoneId;
        }

        /// <summary>
        /// Awaits the shared completion source in one-second slices. When it completes, the source
        /// is cleared and the method returns true. On each timeout it returns false if the caller's
        /// token has been cancelled, otherwise it logs the devices still pending and waits again.
        /// </summary>
        private async Task<bool> WaitForDevicesToMatchTargetCriteria(AudioDevice[] devices, CancellationToken? token)
        {
            bool success = false;
            while (!success)
            {
                try
                {
                    var cts = new CancellationTokenSource();
                    await _linkTask.Task.AwaitWithTimeout(TimeSpan.FromSeconds(1), cts);
                    _linkTask = null;
                    
                    return true;
                }
                catch (TimeoutException)
                {
                    if (token?.IsCancellationRequested == true)
                    {
                        _linkTask = null;
                        return false;
                    }

                    // Devices still in _linkedDevices are the ones that have not yet reported the
                    // target state or pair name.
                    var outstandingDevices = devices.Where(d => _linkedDevices.Contains(d.Id)).ToArray();
                    Logger.Warning($"Not all linked devices have reported expected change, waiting for {string.Join(", ", outstandingDevices.Select(d => d.DisplayName))}");
                }
            }

            _linkTask = null;
            return false;
        }

        /// <summary>
        /// Polls the repository every 500 ms and finishes once the number of stored devices whose
        /// Name matches one of the given names equals the array length; cancellation is checked
        /// before each delay.
        /// </summary>
        private async Task<bool> WaitForDevicesToBeDetected(AudioDevice[] devices, CancellationToken? token)
        {
            var success = false;
            var deviceList = devices.Select(d => d.Name).ToArray();
            while (!success)
            {
                if (token?.IsCancellationRequested == true)
                {
                    return false;
                }

                await Task.Delay(500);
                success = _deviceRepository.GetDevicesExcept(string.Empty)
                                           .Count(d => deviceList.Contains(d.Name)) == devices.Length;
            }

            Logger.Debug($"All {devices.Length} devices detected");
            return true;
        }

        /// <summary>
        /// The device's group state and zone are updated before the list logic runs, so
        /// OnAudioDeviceFound sees the new zone when it decides between a single entry and a
        /// SoundSpace.
        /// </summary>
        private void OnGroupStatusMessage(GroupStatusMessage msg)
        {
            if (msg.GroupState.HasValue)
            {
                msg.Device.GroupState = msg.GroupState.Value;
                msg.Device.Zone = msg.ZoneID;
            }

            // A device moving from Free into Master, Slave or Grouped is re-run through
            // OnAudioDeviceFound, which folds it into its zone's SoundSpace.
            if (msg.GroupStateFrom == GroupState.Free && (
                    msg.GroupState == GroupState.Master ||
                    msg.GroupState == GroupState.Slave ||
                    msg.GroupState == GroupState.Grouped))
            {
                Logger.Debug($"Device '{msg.Device.DisplayName}' joining group '{msg.ZoneID}'");
                InvokeOnMainThread(() =>
                {
                    OnAudioDeviceFound(msg.Device, true);
                });
            }
            else if ((msg.GroupStateFrom == GroupState.Master ||
                      msg.GroupStateFrom == GroupState.Slave ||
                      msg.GroupStateFrom == GroupState.Grouped) &&
                     msg.GroupState == GroupState.Free)
            {
                Logger.Debug($"Device '{msg.Device.DisplayName}' leaving group '{msg.ZoneIDFrom}'");

                // A device leaving a group has the entry named after its former zone removed and
                // is then re-added as a single device.
                InvokeOnMainThread(() =>
                {
                    lock (_deviceListsLock)
                    {
                        var groupDevice = Devices.FirstOrDefault(d => d.Name == msg.ZoneIDFrom);
                        if (groupDevice != null)
                        {
                            Devices.Remove(groupDevice);
                        }

                        OnAudioDeviceFound(msg.Device, true);
                    }
                });
            }

            // Without an active wait, group changes only update the list and no pending-device
            // tracking happens.
            if (_linkTask == null)
            {
                return;
            }

            lock (_linkStateLock)
            {
                // A device counts as done only when it reports exactly the target state and is
                // still pending. For example, with two pending ids and target Free, the second
                // matching report empties the list and completes the wait.
                if (msg.GroupState == _targetGroupState &&
                    _linkedDevices.Contains(msg.Device.Id))
                {
                    Logger.Debug($"{msg.Device.DisplayName} now reported as {msg.GroupState}");
                    _linkedDevices.Remove(msg.Device.Id);
                    if (_linkedDevices.Count == 0)
                    {
                        Logger.Debug("All devices have reported a group state change");
                        _targetGroupState = null;
                        _linkTask.TrySetResult(0);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the group-state tracking for pair joins: a paired report whose pair name matches
        /// the target removes the device from the pending ids, and the wait completes once none
        /// remain.
        /// </summary>
        private void OnStereoPairMessage(StereoPairInfoMessage msg)
        {
            if (_linkTask == null)
            {
                return;
            }

            lock (_linkStateLock)
            {
                if (msg.IsPaired &&
                    string.Equals(msg.PairName, _targetPairName, StringComparison.OrdinalIgnoreCase) &&
                    _linkedDevices.Contains(msg.Device.Id))
                {
                    Logger.Debug($"{msg.Device.DisplayName} now reported as in pair {msg.PairName}");
                    _linkedDevices.Remove(msg.Device.Id);
                    if (_linkedDevices.Count == 0)
                    {
                        Logger.Debug("All devices have reported a pair change");
                        _targetPairName = null;
                        _linkTask.TrySetResult(0);
                    }
                }
            }
        }
    }
}
