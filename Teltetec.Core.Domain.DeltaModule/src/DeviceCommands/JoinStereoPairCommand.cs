/*
 * Builds Set commands for joining a stereo pair. The payload is the pair name prefixed with SYNC_
 * or ASYNC_.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class JoinStereoPairCommand : AudioDeviceCommand
    {
        public JoinStereoPairCommand(string pairName, bool syncVolume)
        {
            MessageType = AudioDeviceMessageType.JoinStereoPair;
            CommandType = AudioDeviceCommandType.Set;
            // Example: pair "Lounge" with syncVolume true gives "SYNC_Lounge"; with false it gives
            // "ASYNC_Lounge".
            MessageData = syncVolume ? $"SYNC_{pairName}" : $"ASYNC_{pairName}";
        }

        /// <summary>
        /// Takes a name that already carries the prefix, matched without regard to case, and sends
        /// it unchanged.
        /// </summary>
        internal JoinStereoPairCommand(string pairName)
        {
            if (pairName.StartsWith("SYNC_", System.StringComparison.OrdinalIgnoreCase) ||
                pairName.StartsWith("ASYNC_", System.StringComparison.OrdinalIgnoreCase))
            {
                MessageType = AudioDeviceMessageType.JoinStereoPair;
                CommandType = AudioDeviceCommandType.Set;
                MessageData = pairName;
            }
            else
            {
                // With a bad prefix the object is still created: the error is logged and the three
                // properties keep their base defaults.
                Logger.Error("Manually specified stereo pair names must begin with SYNC_ or ASYNC_");
            }
        }
    }
}
