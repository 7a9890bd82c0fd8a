/*
 * Transparent Set command for position. True sends "3" and false sends "0".
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetPositionCommand : SetTransparentDeviceCommand
    {
        public SetPositionCommand(bool adaptive)
        {
            SubCommand = AudioDeviceSubCommandType.SetPosition;
            MessageData = adaptive ? "3" : "0";
        }
    }
}
