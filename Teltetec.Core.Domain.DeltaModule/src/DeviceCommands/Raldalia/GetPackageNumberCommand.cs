/*
 * Transparent Get command whose SubCommand requests the package number.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia
{
    public class GetPackageNumberCommand : GetTransparentDeviceCommand
    {
        public GetPackageNumberCommand()
        {
            SubCommand = AudioDeviceSubCommandType.GetPackageNumber;
        }
    }
}
