/*
 * Speaker channel roles; each member carries an explicit single-byte code rather than a counted
 * value.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public enum ChannelState
	{
		Unknown = 0x2D,
		Left = 0x4C,
		Right = 0x52,
		Stereo = 0x53,
	}
}
