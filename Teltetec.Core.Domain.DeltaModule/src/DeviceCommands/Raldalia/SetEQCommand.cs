/*
 * Transparent Set command that sends the EQ string unchanged as its payload.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetEQCommand : SetTransparentDeviceCommand
    {
        public SetEQCommand(string eq)
        {
            SubCommand = AudioDeviceSubCommandType.SetEQ;
            MessageData = eq;
        }
    }
}
