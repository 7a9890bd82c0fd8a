/*
 * Starts a firmware update on a device from a URI; Start returns void, so progress arrives only
 * through StatusUpdate.
 */
using System;

namespace Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate
{
    public interface IFirmwareUpdateFlow
    {
        event EventHandler<FirmwareUpdateStatusEventArgs> StatusUpdate;

        void Start(AudioDevice device, Uri firmwareUri);
    }
}
