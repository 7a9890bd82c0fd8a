/*
 * Transparent Get command whose SubCommand requests the balance.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetBalanceCommand : GetTransparentDeviceCommand
    {
        public GetBalanceCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetBalance;
        }
    }
}
