/*
 * Transparent Get command whose SubCommand requests the auto power state.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetAutoPowerStateCommand : GetTransparentDeviceCommand
    {
        public GetAutoPowerStateCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetAutoPowerState;
        }
    }
}
