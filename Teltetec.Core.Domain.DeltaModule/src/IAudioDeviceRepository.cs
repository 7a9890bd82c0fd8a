/*
 * Finds and stores known devices by id, IP address or zone.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public interface IAudioDeviceRepository
	{
		AudioDevice GetDeviceById(string id);
		AudioDevice GetDeviceByIpAddress(string ipAddress);
        AudioDevice[] GetDevicesInZone(string zone);
        AudioDevice[] GetDevicesExcept(string deviceId);
        /// <summary>
        /// The bool result lets callers tell whether the device was saved.
        /// </summary>
        bool SaveIfNewDevice(AudioDevice device);
        void RemoveDevice(AudioDevice device);
        void Clear();
	}
}
