/*
 * Transparent Get command whose SubCommand requests the EQ setting.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetEQCommand : GetTransparentDeviceCommand
    {
        public GetEQCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetEQ;
        }
    }
}
