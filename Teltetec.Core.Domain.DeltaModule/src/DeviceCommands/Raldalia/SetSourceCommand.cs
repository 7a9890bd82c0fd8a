/*
 * Transparent Set command that sends the source's numeric enum value as decimal text, so a member
 * with value 2 sends "2".
 */
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetSourceCommand : SetTransparentDeviceCommand
    {
        public SetSourceCommand(RaldaliaAudioSource source)
        {
            SubCommand = AudioDeviceSubCommandType.SetSource;
            MessageData = ((int)source).ToString();
        }
    }
}
