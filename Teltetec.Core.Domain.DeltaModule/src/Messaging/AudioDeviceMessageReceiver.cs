/*
 * Listens for UDP datagrams on port 7778 and sorts them into device heartbeats and command
 * replies. A datagram whose text starts with an HTTP 200 status line is parsed as a device. An
 * accepted device is announced as alive and recorded with the heartbeat monitor, and it is
 * announced as found when the repository saves it as new. Any other datagram is parsed as a binary
 * command, and replies from devices the repository knows by IP go to the base class for
 * acknowledgement and publishing.
 */
using System.Text;
using Teltetec.Core.Domain.DeltaModule.DomainEvents;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Plugins.Messenger;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using System;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Droid.Model.Messaging;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public sealed class AudioDeviceMessageReceiver : AudioDeviceMessageReceiverBase, IAudioDeviceMessageReceiver
    {
        private readonly IHeartbeatMonitor _heartbeatMonitor;
        private readonly IAudioDeviceFilter _deviceFilter;

        public AudioDeviceMessageReceiver(IAudioDeviceRepository deviceRepository, IMvxMessenger messenger, IUdpSocketReceiverProvider udpReceiverProvider, IHeartbeatMonitor heartbeatMonitor, IAudioDeviceFilter deviceFilter, IAudioDeviceCommandSender commandSender) 
            : base(deviceRepository, messenger, udpReceiverProvider, commandSender)
        {
            _heartbeatMonitor = heartbeatMonitor;
            _deviceFilter = deviceFilter;
        }

        public override int Port => 7778;

        protected override void MessageReceived(object sender, UdpSocketMessageReceivedEventArgs args)
        {
            if (args.ByteData == null)
            {
                return;
            }

            var strData = Encoding.UTF8.GetString(args.ByteData, 0, args.ByteData.Length);
            // Ordinal comparison keeps the prefix match independent of culture.
            if (strData.StartsWith("HTTP/1.1 200 OK", StringComparison.Ordinal))
            {
                var foundDevice = AudioDevice.Parse(strData);
                if (foundDevice != null)
                {
                    // A device rejected by the filter produces no messages and no heartbeat.
                    if (!_deviceFilter.Check(foundDevice))
                    {
                        return;
                    }
                    Messenger.Publish(new AudioDeviceAliveMessage(this, foundDevice));
                    _heartbeatMonitor.RecordHeartbeat(foundDevice.Id);
                    if (DeviceRepository.SaveIfNewDevice(foundDevice))
                    {
                        Logger.Debug($"Found new device via heartbeat: {foundDevice.Name} {foundDevice.Ip}");
                        Messenger.Publish(new AudioDeviceFoundMessage(this, foundDevice));
                    }
                }
            }
            else
            {
                var message = AudioDeviceCommand.Parse(args.ByteData);
                if (message == null)
                {
                    // Datagrams that fail to parse are reported on the event bus, not on the
                    // messenger.
                    EventBus.Raise(new UnsupportedMessageRecievedDomainEvent(false, args));
                    return;
                }
                // Replies from addresses the repository does not know are dropped without logging.
                var device = DeviceRepository.GetDeviceByIpAddress(args.RemoteAddress);
                if (device != null)
                {
                    if (message.MessageType == AudioDeviceMessageType.GetRoom || message.MessageType == AudioDeviceMessageType.CurrentEQ)
                    {
                        var dataLen = message.DataLength;
                        // For these two types, a reply with data whose last received byte is zero
                        // counts as corrupt. It is published as corrupt instead of delivered, and
                        // the command sender then asks again unless the command was a Set.
                        if (dataLen > 0 && args.ByteData.Last() == 0)
                        {
                            Logger.Warning($"Incoming message of type 0x{(short)message.MessageType:X} {message.MessageType} is invalid: possible message data corruption (data={message.MessageData.AsciiSafe()})");
                            NotifyCorruptMessageReceived(message, device);
                            return;
                        }
                    }
                    Logger.Debug($"Incoming message [{device.Ip}] {message}");
                    NotifyMessageReceived(message, device);
                }
            }
        }
    }
}
