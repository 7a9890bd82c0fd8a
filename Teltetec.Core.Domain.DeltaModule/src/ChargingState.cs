/*
 * Charging states; Unknown is minus one so it stays distinct from NotCharging at zero.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
	public enum ChargingState
	{
		Unknown = -0x1,
		NotCharging = 0,
		Charging = 1,
		FinishedCharging = 2,
		Error = 3,
	}
}
