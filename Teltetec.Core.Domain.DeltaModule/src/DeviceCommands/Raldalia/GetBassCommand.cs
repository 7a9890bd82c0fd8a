/*
 * Transparent Get command whose SubCommand requests the bass level.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetBassCommand : GetTransparentDeviceCommand
    {
        public GetBassCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetBass;
        }
    }
}
