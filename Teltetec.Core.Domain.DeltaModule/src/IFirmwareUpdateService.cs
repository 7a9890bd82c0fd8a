/*
 * Firmware update service with Initialise, Pause and Resume; its findings arrive through
 * UpdatesAvailable.
 */
using System;
using Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public interface IFirmwareUpdateService
    {
        event EventHandler<FirmwareUpdateEventArgs> UpdatesAvailable;

        void Initialise();
        void Pause();
        void Resume();
    }
}
