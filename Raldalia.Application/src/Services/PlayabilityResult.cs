/*
 * Carries the outcome of a playability check, together with the service account involved and any
 * error detail.
 */
using Teltetec.Core.Domain.Account.Model;

namespace Raldalia.Application.Services
{
    public class PlayabilityResult
    {
        public PlayabilityResult(ResultOutcome outcome, ServiceAccount serviceAccount = null, object error = null)
        {
            Outcome = outcome;
            ServiceAccount = serviceAccount;
            Error = error;
        }

        public ResultOutcome Outcome { get; set; }
        public ServiceAccount ServiceAccount { get; set; }
        /// <summary>
        /// Error is an untyped object, so callers must know what each outcome stores here. Like
        /// ServiceAccount, it defaults to null.
        /// </summary>
        public object Error { get; set; }

        /// <summary>
        /// Unknown is the first member, so it is the default value of an unset outcome.
        /// </summary>
        public enum ResultOutcome
        {
            Unknown,
            Ok,
            RequiresSignIn,
            InsufficentAccount,
            PlayableCreationFailed,
            PlayableTracksMissing,
            NoAudioDevices,
            MultipleAudioDevices,
            UserCancelled,
            AppNotInstalled,
            AccountProblem,
            DynamicPlaybackNotSupported
        }
    }
}
