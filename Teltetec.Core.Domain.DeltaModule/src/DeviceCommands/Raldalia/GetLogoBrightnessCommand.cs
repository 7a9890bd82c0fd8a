/*
 * Transparent Get command whose SubCommand requests the logo brightness.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetLogoBrightnessCommand : GetTransparentDeviceCommand
    {
        public GetLogoBrightnessCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetLogoBrightness;
        }
    }
}
