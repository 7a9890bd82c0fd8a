/*
 * Connection and call states a device source can report, numbered zero through eight explicitly.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public enum AudioSourceState
	{
		Limbo = 0,
		Connectable = 1,
		ConnDiscoverable = 2,
		Connected = 3,
		OutgoingCallEstablish = 4,
		IncomingCallEstablish = 5,
		ActiveCallSCO = 6,
		TestMode = 7,
		A2DPStreaming = 8,
	}
}
