/*
 * Signal strength from None (0) to Excellent (5); Unknown is -1.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public enum WifiSignalState
	{
		Unknown = -1,
		None = 0,
        VeryWeak = 1,
        Weak = 2,
        OK = 3,
        Good = 4,
        Excellent = 5,
	}
}
