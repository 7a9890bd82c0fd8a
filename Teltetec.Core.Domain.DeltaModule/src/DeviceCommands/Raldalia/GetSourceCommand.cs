/*
 * Transparent Get command whose SubCommand requests the current source.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetSourceCommand : GetTransparentDeviceCommand
    {
        public GetSourceCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetSource;
        }
    }
}
