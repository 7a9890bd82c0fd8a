/*
 * Soundspace channel positions, where NotSet is the zero default, followed by Left, Right and
 * Center.
 */
namespace Raldalia.Core.Domain.SoundspaceSelection
{
	public enum SoundspaceChannelType
	{
		NotSet,
		Left,
		Right,
		Center
	}
}
