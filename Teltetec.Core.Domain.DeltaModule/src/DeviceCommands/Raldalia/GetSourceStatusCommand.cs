/*
 * Transparent Get command whose SubCommand requests the source status.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetSourceStatusCommand : GetTransparentDeviceCommand
    {
        public GetSourceStatusCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetSourceStatus;
        }
    }
}
