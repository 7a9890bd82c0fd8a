/*
 * Converts a numeric charging-state string into the ChargingState enum.
 */
using System;
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class ChargingStateMessage : AudioDeviceMessageBase
    {
        public ChargingStateMessage(object sender, AudioDevice device, string chargingState) : base(sender, device)
        {
            var state =  Convert.ToInt32(chargingState);
            // Non-numeric text throws from Convert, and null gives 0; the cast accepts any
            // integer, whether or not it names a member.
            ChargingState = (ChargingState)state;
        }

        public ChargingState ChargingState { get; private set; }
    }
}
