/*
 * Records device heartbeats by id; Suspend and Resume stop and restart monitoring.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public interface IHeartbeatMonitor
    {
        void RecordHeartbeat(string deviceId);
        void Suspend();
        void Resume();
    }
}
