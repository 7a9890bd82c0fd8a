using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    /// <summary>
    /// Sends a preset as a hand-built JSON object; the values are joined in as they are, so a quote
    /// or backslash inside any of them yields malformed JSON.
    /// </summary>
    public class SetFavouriteDeviceCommand : AudioDeviceCommand
    {
        public SetFavouriteDeviceCommand(int favourite, string id, string name, string channelType, string username, string password)
        {
            MessageType = AudioDeviceMessageType.SetPreset;
            CommandType = AudioDeviceCommandType.Set;
            // Credentials are added only when a username is given; the password alone is never
            // sent.
            if (string.IsNullOrEmpty(username) == false)
            {
                MessageData = "{\"channel_id\":" + favourite + ",\"channel_identity\":\"" + id +
                              "\",\"channel_name\":\"" + name +
                              "\",\"channel_type\":\"" + channelType + "\",\"username\":\"" + username +
                              "\",\"password\":\"" + password + "\"}";
            }
            else
            {

                MessageData = "{\"channel_id\":" + favourite + ",\"channel_identity\":\"" + id +
                              "\",\"channel_name\":\"" + name +
                              "\",\"channel_type\":\"" + channelType + "\"}";
            }
        }
    }
}
