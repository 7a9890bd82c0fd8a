/*
 * Play state as a single-byte code; no member is zero, so the default value is unnamed.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public enum PlayingState
	{
		Playing = 0x50,
		NotPlaying = 0x4E,
	}
}
