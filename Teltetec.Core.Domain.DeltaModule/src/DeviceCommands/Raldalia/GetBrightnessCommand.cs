/*
 * Transparent Get command whose SubCommand requests the display brightness.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetBrightnessCommand : GetTransparentDeviceCommand
    {
        public GetBrightnessCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetBrightness;
        }
    }
}
