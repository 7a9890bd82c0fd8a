/*
 * Keeps heartbeat times per device id; GetLostDevices applies a caller-supplied test to choose
 * which devices count as lost.
 */
using System;
using System.Collections.Generic;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public interface IDeviceHeartbeatRegister
    {
        void RecordHeartbeat(string deviceId, double heartbeatTime);

        IEnumerable<AudioDevice> GetLostDevices(Func<AudioDevice, bool> isLost);

        void ResetHeartbeats(double heartbeatTime);
    }
}
