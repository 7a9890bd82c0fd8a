/*
 * Builds a Set Link command whose payload is the given zone string as is.
 */
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Newtonsoft.Json;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands
{
    public class LinkDeviceCommand : AudioDeviceCommand
    {
        public LinkDeviceCommand(string zone) : base()
        {
            MessageType = AudioDeviceMessageType.Link;
            CommandType = AudioDeviceCommandType.Set;
            MessageData = zone;
        }

        /// <summary>
        /// Gives this command int.MaxValue attempts, so in practice it never reaches the
        /// unacknowledged-retry limit.
        /// </summary>
        public override int MaxUnacknowledgedRetryCount => int.MaxValue;
    }
}
