/*
 * Pairs a command with its destination address and port, plus the retry counter used by the
 * sender's acknowledgement tracking.
 */
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public class UdpMessage
    {
        public UdpMessage(string ip, int port, AudioDeviceCommand command)
        {
            Ip = ip;
            Port = port;
            Command = command;
        }

        public string Ip { get; private set; }
        public int Port { get; private set; }
        /// <summary>
        /// Settable so SendCommand can swap in a newer command while the message keeps its queue
        /// position.
        /// </summary>
        public AudioDeviceCommand Command { get; set; }
        public int RetryCount { get; set; }
        

        /// <summary>
        /// Ignores Port and RetryCount and compares command fields rather than command identity.
        /// Two messages to the same IP with matching command fields are equal even if their ports
        /// differ.
        /// </summary>
        public static bool Equals(UdpMessage first, UdpMessage other)
        {
            return (first.Ip == other.Ip && first.Command.CommandType == other.Command.CommandType &&
                first.Command.MessageType == other.Command.MessageType && first.Command.SubCommand == other.Command.SubCommand);
        }
    }
}
