using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    /// <summary>
    /// Sends a preset as a hand-built JSON object; the values are escaped as they are joined in, so a
    /// quote or backslash inside any of them stays part of the value.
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
                MessageData = "{\"channel_id\":" + favourite + ",\"channel_identity\":\"" + EscapeJson(id) +
                              "\",\"channel_name\":\"" + EscapeJson(name) +
                              "\",\"channel_type\":\"" + EscapeJson(channelType) + "\",\"username\":\"" + EscapeJson(username) +
                              "\",\"password\":\"" + EscapeJson(password) + "\"}";
            }
            else
            {

                MessageData = "{\"channel_id\":" + favourite + ",\"channel_identity\":\"" + EscapeJson(id) +
                              "\",\"channel_name\":\"" + EscapeJson(name) +
                              "\",\"channel_type\":\"" + EscapeJson(channelType) + "\"}";
            }
        }
    }
}
