/*
 * Central registry and control surface for audio devices. Devices is an ObservableCollection, so
 * bound views are told of additions and removals, while the other members look devices up, rename
 * them, change favourites and channels, and build or break groups. Lookups return AudioDevice even
 * though the collection holds AudioDeviceBase.
 */
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public interface IAudioDeviceManager
    {
        ObservableCollection<AudioDeviceBase> Devices { get; }

        void Initialise();
        void ReInitialiseReceivers();
        void Clear();
        void Refresh();
        void EnterPairingMode();
        void ExitPairingMode();
        AudioDevice GetDeviceById(string id);
        AudioDevice[] GetDevicesInZone(string zone);
        AudioDevice[] GetDevicesExcept(string deviceId);
        /// <summary>
        /// Favourite calls come in pairs that take either the device object or its id string.
        /// </summary>
        void PlayFavourite(AudioDevice device, int favourite);
        void PlayFavourite(string deviceId, int favourite);
        void RequestDeviceSettings(AudioDevice device);
        void RequestMissingDeviceSettings(AudioDevice device);
        void Rename(AudioDevice device, string name);
        Task Rename(SoundSpace soundspace, string newName, CancellationToken? cancellationToken = null);
        void UpdateFavourite(AudioDevice device, int favourite, int id, string name, string channelType, string username, string password);
        void UpdateFavourite(string deviceId, int favourite, int id, string name, string channelType, string username, string password);
        Task Unlink(AudioDevice[] devices, CancellationToken? cancellationToken = null);
        /// <summary>
        /// Grouping calls are awaitable, return a string result, and take a cancellation token that
        /// defaults to null; volumeSync defaults to true.
        /// </summary>
        Task<string> Link(AudioDeviceBase master, AudioDevice[] sourceDevices, string name = null, CancellationToken? cancellationToken = null);
        Task<string> CreateStereoPair(AudioDevice master, AudioDevice slave, string name = null, bool volumeSync = true, CancellationToken? cancellationToken = null);
        void SendCommand(AudioDeviceCommand command, AudioDevice device);
        /// <summary>
        /// This overload takes no target and returns a ChannelState; the next applies a
        /// caller-chosen state.
        /// </summary>
        ChannelState SetAudioDeviceChannel(AudioDevice device);
        void SetAudioDeviceChannel(AudioDevice device, ChannelState newState);
        void Remove(AudioDevice device);
    }
}
