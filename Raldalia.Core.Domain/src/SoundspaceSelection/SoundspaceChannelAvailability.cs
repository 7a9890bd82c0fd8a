/*
 * Availability states for a soundspace channel, where NotSet is the default zero value.
 */
namespace Raldalia.Core.Domain.SoundspaceSelection
{
	public enum SoundspaceChannelAvailability
	{
		NotSet,
		Default,
		Available,
		Unavailable,
		Selected
	}
}
