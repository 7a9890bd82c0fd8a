/*
 * Transparent Set command that sends the treble as invariant-culture whole-number text, so -2
 * becomes "-2".
 */
using System.Globalization;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetTrebleCommand : SetTransparentDeviceCommand
    {
        public SetTrebleCommand(int treble)
        {
            SubCommand = AudioDeviceSubCommandType.SetTreble;
            MessageData = treble.ToString("0", CultureInfo.InvariantCulture);
        }
    }
}
