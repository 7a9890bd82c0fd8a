/*
 * Carries a device's serial number to messenger subscribers exactly as received, without
 * validation or formatting.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class SerialNumberMessage : AudioDeviceMessageBase
    {
        public SerialNumberMessage(object sender, AudioDevice device, string serialNumber) : base(sender, device)
        {
            SerialNumber = serialNumber;
        }

        public string SerialNumber { get; private set; }
    }
}
