/*
 * Transparent Get command whose SubCommand requests the loudness setting.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetLoudnessCommand : GetTransparentDeviceCommand
    {
        public GetLoudnessCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetLoudness;
        }
    }
}
