/*
 * Maps the device's numeric player state onto the PlayerState enum from the radio model.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Radio;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class PlayStateChangedMessage : AudioDeviceMessageBase
    {
        public PlayStateChangedMessage(object sender, AudioDevice device, int playerState) : base(sender, device)
        {
            // Codes 1 and 5 both mean Stopped. A code outside 0 to 5 assigns nothing, so
            // PlayerState stays at the enum's default value.
            switch (playerState)
            {
                case 0:
                    PlayerState = PlayerState.Playing;
                    break;
                case 1:
                case 5:
                    PlayerState = PlayerState.Stopped;
                    break;
                case 2:
                    PlayerState = PlayerState.Paused;
                    break;
                case 3:
                    PlayerState = PlayerState.Transitioning;
                    break;
                case 4:
                    PlayerState = PlayerState.Finished;
                    break;
            }
        }

        public PlayerState PlayerState { get; private set; }
    }
}
