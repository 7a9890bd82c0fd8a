/*
 * Holds one flag recording whether the first-time-use chat is running.
 */
namespace Raldalia.Core.Domain.Ftu.Model
{
    public class FtuInProgressStatus
    {
        public bool FtuChatIsInProgress { get; set; }
    }
}
