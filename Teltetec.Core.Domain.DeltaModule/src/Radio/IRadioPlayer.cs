/*
 * Radio player tied to one current device; it adds setup, device selection, and starting a station
 * from its details or from a preset.
 */
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model.Radio
{
    public interface IRadioPlayer : IPlayer, IPlayerCapabilities
    {
        AudioDevice CurrentDevice { get; }
        Task Initialise();
        void SetCurrentDevice(AudioDevice device, bool force);
        void PlayRadioStation(AudioDevice device, string name, string id, string description, string imageUri, string channelCode, string token);
        void PlayPresetStation(string deviceId, DevicePreset preset, string channelCode);
    }
}
