/*
 * Carries a device's name string to messenger subscribers as received, without validation.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class DeviceNameMessage : AudioDeviceMessageBase
    {
        public DeviceNameMessage(object sender, AudioDevice device, string deviceName) : base(sender, device)
        {
            DeviceName = deviceName;
        }

        public string DeviceName { get; private set; }
    }
}
