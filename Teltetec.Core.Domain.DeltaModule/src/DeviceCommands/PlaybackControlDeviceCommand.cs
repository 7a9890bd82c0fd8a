/*
 * Builds PlaybackControl Set commands whose payload is a fixed verb: PAUSE, PLAY, NEXT, PREV or
 * STOP.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class PlaybackControlDeviceCommand : AudioDeviceCommand
    {
        /// <summary>
        /// Private so that only the factory methods below can create instances, which limits the
        /// payload to their five verbs.
        /// </summary>
        private PlaybackControlDeviceCommand(string messageData) : base()
        {
            MessageType = AudioDeviceMessageType.PlaybackControl;
            CommandType = AudioDeviceCommandType.Set;

            MessageData = messageData;
        }

        public static PlaybackControlDeviceCommand CreatePauseCommand()
        {
            return new PlaybackControlDeviceCommand("PAUSE");
        }

        public static PlaybackControlDeviceCommand CreatePlayCommand()
        {
            return new PlaybackControlDeviceCommand("PLAY");
        }

        public static PlaybackControlDeviceCommand CreateSkipNextCommand()
        {
            return new PlaybackControlDeviceCommand("NEXT");
        }

        public static PlaybackControlDeviceCommand CreateSkipPrevCommand()
        {
            return new PlaybackControlDeviceCommand("PREV");
        }

        public static PlaybackControlDeviceCommand CreateStopCommand()
        {
            return new PlaybackControlDeviceCommand("STOP");
        }
    }
}
