/*
 * Carries a device's power value as a raw integer, with no range check.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class PowerMessage : AudioDeviceMessageBase
    {
        public PowerMessage(object sender, AudioDevice device, int power) : base(sender,device)
        {
            Power = power;
        }

        public int Power { get; private set; }
    }
}
