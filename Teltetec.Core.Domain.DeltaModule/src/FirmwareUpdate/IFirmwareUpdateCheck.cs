/*
 * Checks a device for newer firmware; each Task carries no value, so outcomes reach callers only
 * through the three events, two of which carry a FirmwareCheckResponse.
 */
using System;
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate
{
    public interface IFirmwareUpdateCheck
    {
        event EventHandler<FirmwareCheckResponse> FirmwarePromptAvailable;
        event EventHandler<FirmwareCheckResponse> FirmwareUpdateAvailable;
        event EventHandler<string> FirmwareUpToDate;

        Task CheckForUpdates(AudioDevice device);
        Task CheckForUpdates(AudioDevice device, int numHoursBetweenChecks);
        Task CheckForUpdates(AudioDevice device, int numHoursBetweenChecks, bool onlyPromptOnce);
    }
}
