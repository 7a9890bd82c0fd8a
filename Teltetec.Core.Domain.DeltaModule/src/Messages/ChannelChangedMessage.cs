/*
 * Decodes a channel code into ChannelState: "0" is stereo, "1" left, "2" right.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class ChannelChangedMessage : AudioDeviceMessageBase
    {
        public ChannelChangedMessage(object sender, AudioDevice device, string channel) : base(sender, device)
        {
            switch (channel)
            {
                case "0": Channel = ChannelState.Stereo; break;
                case "1": Channel = ChannelState.Left; break;
                case "2": Channel = ChannelState.Right; break;
                // Any other value, including null, becomes Unknown, so the constructor always
                // replaces the Stereo initializer.
                default: Channel = ChannelState.Unknown; break;
            }
        }

        public ChannelState Channel { get; private set; } = ChannelState.Stereo;
    }
}
