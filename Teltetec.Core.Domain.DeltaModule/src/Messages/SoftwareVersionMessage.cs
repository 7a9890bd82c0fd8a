/*
 * Carries a device's software version string to subscribers exactly as received, with no parsing
 * into numbers.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class SoftwareVersionMessage : AudioDeviceMessageBase
    {
        public SoftwareVersionMessage(object sender, AudioDevice device, string softwareVersion) : base(sender, device)
        {
            SoftwareVersion = softwareVersion;
        }

       public string SoftwareVersion { get; private set; }
    }
}
