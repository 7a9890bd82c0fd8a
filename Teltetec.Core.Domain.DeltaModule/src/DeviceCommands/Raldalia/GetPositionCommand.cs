/*
 * Transparent Get command whose SubCommand requests the position setting.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetPositionCommand : GetTransparentDeviceCommand
    {
        public GetPositionCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetPosition;
        }
    }
}
