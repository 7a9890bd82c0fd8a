/*
 * Transparent Set command that sends the balance as invariant-culture whole-number text, so -3
 * becomes "-3".
 */
using System.Globalization;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class SetBalanceCommand : SetTransparentDeviceCommand
    {
        public SetBalanceCommand(int balance)
        {
            SubCommand = AudioDeviceSubCommandType.SetBalance;
            MessageData = balance.ToString("0", CultureInfo.InvariantCulture);
        }
    }
}
