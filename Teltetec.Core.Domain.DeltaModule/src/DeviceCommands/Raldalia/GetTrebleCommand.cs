/*
 * Transparent Get command whose SubCommand requests the treble level.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetTrebleCommand : GetTransparentDeviceCommand
    {
        public GetTrebleCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetTreble;
        }
    }
}
