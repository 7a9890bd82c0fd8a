/*
 * Player states; NotSet is zero, so an unassigned PlayerState reads as NotSet.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Radio
{
    public enum PlayerState
	{
		NotSet,
		Stopped,
		Paused,
		Playing,
        Transitioning,
        Finished,
	}
}
