/*
 * Transparent Set command that passes the logo brightness string through unchanged as its payload.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetLogoBrightnessCommand : SetTransparentDeviceCommand
    {
        public SetLogoBrightnessCommand(string brightness)
        {
            SubCommand = AudioDeviceSubCommandType.SetLogoBrightness;
            MessageData = brightness;
        }
    }
}
