/*
 * Reports firmware update mode: AutoUpdate is true only when the data is exactly "AUTO",
 * case-sensitive.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class FirmwareUpdateModeMessage : AudioDeviceMessageBase
    {
        public FirmwareUpdateModeMessage(object sender, AudioDevice device, string data) : base(sender, device)
        {
            AutoUpdate = data == "AUTO";
        }

        public bool AutoUpdate { get; private set; }
    }
}
