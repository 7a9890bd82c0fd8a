/*
 * Loads and saves the stored firmware check result for a device.
 */
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate
{
    public interface IFirmwareUpdateCheckRepository
    {
        Task<FirmwareCheckResponse> Load(AudioDevice device);
        Task Save(FirmwareCheckResponse check);
    }
}
