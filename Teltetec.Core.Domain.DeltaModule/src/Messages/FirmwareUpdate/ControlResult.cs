/*
 * Firmware update control outcomes; Success is zero and the others count up to NoCharge at 9.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages.FirmwareUpdate
{
    public enum ControlResult
    {
      Success,
      PowerLow,
      NetDisconnect,
      NoStorage,
      NoPackage,
      PackageBroken,
      IllegalRequest,
      PackageExists,
      Timeout,
      NoCharge,
    }
}
