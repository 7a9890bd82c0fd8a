/*
 * Transparent Set command for loudness. True sends "1" and false sends "0".
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetLoudnessCommand : SetTransparentDeviceCommand
    {
        public SetLoudnessCommand(bool adaptive)
        {
            SubCommand = AudioDeviceSubCommandType.SetLoudness;
            MessageData = adaptive ? "1" : "0";
        }
    }
}
