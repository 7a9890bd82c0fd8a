/*
 * Builds PlayPreset Set commands whose payload is a hand-built JSON object. The constructors are
 * private, so callers go through the two factories: one plays a stored favourite by number, the
 * other plays a station by id, name and type, with an optional token and start index.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class PlayChannelDeviceCommand : AudioDeviceCommand
    {
        /// <summary>
        /// The favourite number becomes play_identity, and the other fields are fixed, e.g.
        /// favourite 3 gives play_identity "3", play_subtitle "1", title and type "channel", and an
        /// empty token.
        /// </summary>
        private PlayChannelDeviceCommand(int favourite) : base()
        {
            MessageType = AudioDeviceMessageType.PlayPreset;
            CommandType = AudioDeviceCommandType.Set;
            MessageData =
            "{" +
            "\"play_identity\":\"" + favourite + "\"," +
            "\"play_subtitle\":\"1\"," +
            "\"play_title\":\"" + "channel" + "\"," +
            "\"play_type\":\"" + "channel" + "\"," +
            "\"token\":\"" + "" + "\"" +
            "}";
        }
        private PlayChannelDeviceCommand(string stationId, string stationName, string channelType, string token, int? startIndex = null) : base()
        {
            MessageType = AudioDeviceMessageType.PlayPreset;
            CommandType = AudioDeviceCommandType.Set;
            // The start index is added as an unquoted JSON number, e.g. 5 gives ,"start_index":5.
            // Without a value nothing is added.
            var startIndexCommandData = !startIndex.HasValue ? string.Empty: $",\"start_index\":{startIndex.Value}";
            // A null or empty token leaves the token key out entirely instead of sending an empty
            // string.
            if (string.IsNullOrEmpty(token))
            {
                MessageData =
                    "{" +
                    "\"play_identity\":\"" + EscapeJson(stationId) + "\"," +
                    "\"play_title\":\"" + EscapeJson(stationName) + "\"," +
                    "\"play_type\":\"" + EscapeJson(channelType) + "\"" + 
                    startIndexCommandData +
                    "}";
            }
            else
            {
                MessageData =
                "{" +
                "\"play_identity\":\"" + EscapeJson(stationId) + "\"," +
                "\"play_title\":\"" + EscapeJson(stationName) + "\"," +
                "\"play_type\":\"" + EscapeJson(channelType) + "\"," +
                "\"token\":\"" + EscapeJson(token) + "\"" + 
                startIndexCommandData +
                "}";
            }
        }
        
        

        /// <summary>
        /// The token defaults to "", which selects the form without a token key.
        /// </summary>
        public static PlayChannelDeviceCommand CreatePlayRadioStationCommand(string stationId, string stationName, string channelType, string token = "", int? startIndex = null)
        {
            return new PlayChannelDeviceCommand(stationId, stationName, channelType, token, startIndex);
        }

        public static PlayChannelDeviceCommand CreatePlayPresetCommand(int favourite)
        {
            return new PlayChannelDeviceCommand(favourite);
        }
    }
}
