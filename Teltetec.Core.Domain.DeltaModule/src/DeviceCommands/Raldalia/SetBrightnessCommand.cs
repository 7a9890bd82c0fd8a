/*
 * Transparent Set command that passes the brightness string through unchanged as its payload.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetBrightnessCommand : SetTransparentDeviceCommand
    {
        public SetBrightnessCommand(string brightness)
        {
            SubCommand = AudioDeviceSubCommandType.SetBrightness;
            MessageData = brightness;
        }
    }
}
