/*
 * Parses each datagram on this port into a command, looks up the sending device by IP address,
 * notifies through the base class (sender acknowledgement, then messenger publish) and then queues
 * a confirmation. Unparseable packets raise a domain event, and packets from unknown addresses are
 * dropped without a reply. The confirmation uses the sender resolved from the container, not the
 * injected CommandSender.
 */
using Teltetec.Core.Domain.DeltaModule.DomainEvents;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;
using Sockets.Plugin.Abstractions;
using Teltetec.Core.Domain.DeltaModule.Droid.Model.Messaging;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    /// <summary>
    /// Listens on 3333 for state changes pushed by devices, and confirms each one back on port
    /// 3334.
    /// </summary>
    public sealed class StateChangeMessageReceiver : AudioDeviceMessageReceiverBase, IStateChangeMessageReceiver
    {
        public StateChangeMessageReceiver(IAudioDeviceRepository deviceRepository, IMvxMessenger messenger, IUdpSocketReceiverProvider udpReceiverProvider, IAudioDeviceCommandSender commandSender) 
            : base(deviceRepository, messenger, udpReceiverProvider, commandSender)
        {
        }

        public override int Port => 3333;

        protected override void MessageReceived(object sender, UdpSocketMessageReceivedEventArgs args)
        {
            var command = AudioDeviceCommand.Parse(args.ByteData);
            if (command == null)
            {
                // The raw event args travel with the domain event, and no reply is sent.
                EventBus.Raise(new UnsupportedMessageRecievedDomainEvent(true, args));
                return;
            }

            // Matching uses the address only, so the port logged below is the device's stored
            // port.
            var device = DeviceRepository.GetDeviceByIpAddress(args.RemoteAddress);
            if (device != null)
            {
                Logger.Debug($"Incoming state change [{device.Ip}:{device.Port}] {command}");
                NotifyMessageReceived(command, device);
                // The confirmation uses TargetChangePort, so the sender neither logs it when
                // queued nor tracks it for acknowledgement, and it is sent once.
                SendConfirmationResponse(command, device);
            }
        }

        private static void SendConfirmationResponse(AudioDeviceCommand command, AudioDevice device)
        {
            // The received command object is reused as the reply. Because it is the same instance,
            // subscribers that received it above see its data cleared as well.
            command.MessageData = string.Empty;
            command.DataLength = 0;
            command.CommandStatus = AudioDeviceCommandStatus.Success;
            // A still-queued confirmation of the same command class and type for this address is
            // overwritten rather than sent twice.
            Mvx.Resolve<IAudioDeviceCommandSender>().SendCommand(device.Ip, AudioDeviceCommandSender.TargetChangePort, command);
        }
    }
}
