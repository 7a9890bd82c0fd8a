/*
 * Transparent Set command for auto power. Enabled sends the text "10" and disabled sends "0", both
 * taken from the two constants.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetAutoPowerStateCommand : SetTransparentDeviceCommand
    {
        private const string AutoPowerOffDisabled = "0";
        private const string AutoPowerOffTime = "10";

        public SetAutoPowerStateCommand(bool enabled)
        {
            SubCommand = AudioDeviceSubCommandType.SetAutoPowerState;
            MessageData = enabled ? AutoPowerOffTime : AutoPowerOffDisabled;
        }
    }
}
