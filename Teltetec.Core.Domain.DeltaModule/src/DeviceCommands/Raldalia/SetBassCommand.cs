/*
 * Transparent Set command that sends the bass as invariant-culture whole-number text, so 4 becomes
 * "4".
 */
using System.Globalization;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetBassCommand : SetTransparentDeviceCommand
    {
        public SetBassCommand(int bass)
        {
            SubCommand = AudioDeviceSubCommandType.SetBass;
            MessageData = bass.ToString("0", CultureInfo.InvariantCulture);
        }
    }
}
