/*
 * Queues outgoing device commands and sends them as UDP datagrams from a single background loop.
 * SendCommand enqueues a command, or replaces a matching queued one, and wakes the loop. The loop
 * drains the queue, records each command as awaiting acknowledgement, frames it behind a 10-byte
 * header, sends it and waits ThrottleDelay. When the queue runs dry, the loop requeues
 * unacknowledged commands until their retry limit is used up, then signals Flush. Replies reported
 * through MessageReceived clear pending entries, and corrupt-reply notifications from the
 * messenger trigger a fresh Get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.DomainEvents;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Platform;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public class AudioDeviceCommandSender : IAudioDeviceCommandSender
    {
        /// <summary>
        /// Commands to this port are not logged on enqueue and are not tracked for acknowledgement,
        /// so each is sent only once.
        /// </summary>
        internal const int TargetChangePort = 3334;

        private readonly IAudioDeviceRepository _deviceRepository;
        private readonly IUdpClientProvider _udpClientProvider;
        private readonly IMvxMessenger _messenger;

        /// <summary>
        /// _engineLock guards only the loop counter, _queueLock guards _commandQueue and _ackLock
        /// guards _pendingAckList. RequeuePendingCommands takes _queueLock while already holding
        /// _ackLock.
        /// </summary>
        private readonly object _engineLock = new object();
        private readonly object _queueLock = new object();
        private readonly object _ackLock = new object();
        /// <summary>
        /// StartEngine raises this on every call, and only the call that brings it to
        /// MaxThreadCount starts a loop. StopEngine sets it back to 0 so that a later SendCommand
        /// can start a new loop.
        /// </summary>
        private int _engineThreadCount;

        private List<MvvmCross.Plugins.Messenger.MvxSubscriptionToken> _messageTokens = new List<MvxSubscriptionToken>();

        private static readonly int MaxThreadCount = 1;

        private Queue<UdpMessage> _commandQueue = new Queue<UdpMessage>();
        private List<UdpMessage> _pendingAckList = new List<UdpMessage>();

        /// <summary>
        /// _resetEvent wakes the loop when work is enqueued or the engine stops. _flushEvent is
        /// cleared on each enqueue and set by the loop once nothing is left to send or requeue;
        /// Flush waits on it.
        /// </summary>
        private AutoResetEvent _resetEvent = new AutoResetEvent(false);
        private ManualResetEvent _flushEvent = new ManualResetEvent(false);

        private CancellationTokenSource _tokenSource;
        private bool _engineRunning = true;

        /// <summary>
        /// The pause after each send before the next dequeue; with zero, commands go out back to
        /// back.
        /// </summary>
        public TimeSpan ThrottleDelay { get; set; } = TimeSpan.Zero;
        /// <summary>
        /// When false, sent commands are not tracked, replies are not matched and nothing is
        /// resent.
        /// </summary>
        public bool EnableAcknowledgeRetry { private get; set; } = true;

        public AudioDeviceCommandSender(IAudioDeviceRepository deviceRepository, IUdpClientProvider udpClientProvider, IMvxMessenger messenger)
        {
            _udpClientProvider = udpClientProvider;
            _deviceRepository = deviceRepository;
            _messenger = messenger;

            _messageTokens.Add(_messenger.Subscribe<CorruptMessageReceivedMessage>(OnCorruptMessageReceived));
            // The loop starts at construction, so commands can be sent immediately.
            StartEngine();
        }

        public void SendCommand(AudioDeviceCommand command, AudioDevice device)
        {
            if (device != null)
            {
                SendCommand(device.Ip, device.Port, command);
            }
            else
            {
                Logger.Debug($"Ignoring request to send {command?.GetType()} as device was null");
            }
        }

        /// <summary>
        /// If the repository returns null, the overload above logs the request and drops it.
        /// </summary>
        public void SendCommand(AudioDeviceCommand command, string deviceId)
        {
            var device = _deviceRepository.GetDeviceById(deviceId);
            SendCommand(command, device);
        }

        /// <summary>
        /// A queued command for the same address, port, command class and command type (Get or Set)
        /// is replaced in place rather than added again, so a status Get cannot replace a queued Set.
        /// Only the newest value is sent, in the old one's queue position.
        /// </summary>
        public void SendCommand(string address, int port, AudioDeviceCommand command)
        {
            lock (_queueLock)
            {
                // StopEngine zeroes the counter that StartEngine checks, so this restarts the loop
                // after a stop.
                if (!_engineRunning)
                {
                    StartEngine();
                }

                // Only commands still waiting in the queue can match. A command that was already
                // dequeued is unaffected, and the new one is queued as a separate entry.
                var existing =
                    _commandQueue.FirstOrDefault(
                        m => m.Ip == address && m.Port == port && m.Command.GetType() == command.GetType() && m.Command.CommandType == command.CommandType);
                if (existing != null)
                {
                    Logger.Debug($"Update existing command [{address}:{port}] {command.CommandType} {command.MessageType} - DataLength {command.DataLength} - MessageData {(command.MaskMessageData ? "**[MASKED]**" : command.MessageData)}");
                    existing.Command = command;
                    return;
                }

                if (port != TargetChangePort)
                {
                    Logger.Debug($"Outgoing command [{address}:{port}] {command.CommandType} {command.MessageType} - DataLength {command.DataLength} - MessageData {(command.MaskMessageData ? "**[MASKED]**" : command.MessageData)}");
                }


                // Setting _resetEvent wakes a waiting loop. Resetting _flushEvent makes a
                // concurrent Flush wait for this command as well.
                _commandQueue.Enqueue(new UdpMessage(address, port, command));
                _resetEvent.Set();
                _flushEvent.Reset();
            }
        }

        /// <summary>
        /// Cancels the loop and drops every queued and unacknowledged command. The final Set wakes
        /// a loop blocked on _resetEvent so it sees the stop and exits.
        /// </summary>
        public void StopEngine()
        {
            _engineThreadCount = 0;
            _engineRunning = false;
            _tokenSource.Cancel();
            lock (_queueLock)
            {
                _commandQueue.Clear();
            }

            lock (_ackLock)
            {
                _pendingAckList.Clear();
            }

            _resetEvent.Set();
        }

        /// <summary>
        /// Returns true at once when the queue is empty. Otherwise it blocks up to five seconds for
        /// the loop to report that nothing is left, and returns false on timeout. Unacknowledged
        /// commands keep being requeued before that report, so they can make Flush time out.
        /// </summary>
        public bool Flush()
        {
            lock (_queueLock)
            {
                if (_commandQueue.Count == 0)
                {
                    Logger.Debug("Flush: no commands in queue, flush complete.");
                    return true;
                }
            }

            Logger.Debug("Flush: commands pending, waiting for completion...");
            return _flushEvent.WaitOne(TimeSpan.FromSeconds(5));
        }

        /// <summary>
        /// Removes the first pending entry from the same IP with the same message type and
        /// sub-command. Command type and port are not compared, and one reply clears at most one
        /// entry.
        /// </summary>
        public void MessageReceived(AudioDeviceCommand message, AudioDevice device)
        {
            if (EnableAcknowledgeRetry)
            {
                lock (_ackLock)
                {
                    var inFlight =
                        _pendingAckList.FirstOrDefault(
                            m =>
                                m.Ip == device.Ip && m.Command.MessageType == message.MessageType &&
                                m.Command.SubCommand == message.SubCommand);
                    if (inFlight != null)
                    {
                        _pendingAckList.Remove(inFlight);
                    }
                }
            }
        }

        public void ReInit()
        {
            Logger.Debug("ReInit for AudioDeviceCommandSender");
            _udpClientProvider.RecreateSocketClient();
        }

        /// <summary>
        /// Failures are logged, not rethrown, and the socket is recreated while the engine runs.
        /// The loop adds the command to the pending list before sending, so with retries enabled a
        /// failed send is repeated after the next idle pause.
        /// </summary>
        public async Task Send(string address, int port, byte[] message)
        {
            try
            {
                await _udpClientProvider.GetUdpSocketClient().SendToAsync(message, address, port);
            }
            catch (Exception e)
            {
                Logger.Debug($"Got socket exception trying to send message {e.Message}");
                if (_engineRunning)
                {
                    ReInit();
                }
            }
        }

        /// <summary>
        /// The sub-command as two big-endian bytes; for example, 0x0102 gives { 0x01, 0x02 }.
        /// </summary>
        private static byte[] BuildSubCommand(AudioDeviceCommand message)
        {
            return new byte[] { (byte)((int)message.SubCommand >> 8), (byte)(int)message.SubCommand };
        }

        private static byte[] BuildSubCommandWithData(AudioDeviceCommand message)
        {
            // MessageData must parse as a decimal short, or short.Parse throws. Only its low byte
            // is sent, so "5" gives a third byte of 0x05 and "300" gives 0x2C.
            short val = short.Parse(message.MessageData);
            var msg = new byte[3];
            msg[0] = (byte)((int)message.SubCommand >> 8);
            msg[1] = (byte)((int)message.SubCommand);
            msg[2] = (byte)val;
            return msg;
        }

        /// <summary>
        /// Only the first call after construction or StopEngine passes the counter check; later
        /// calls raise the count and return. Each start gets a fresh token source, so an earlier
        /// StopEngine cancellation does not end the new loop.
        /// </summary>
        private void StartEngine()
        {
            var allowed = true;
            lock (_engineLock)
            {
                allowed = ++_engineThreadCount <= MaxThreadCount;
            }
            if (!allowed)
            {
                return;
            }

            Logger.Debug($"Starting command sender thread {_engineThreadCount}");
            _tokenSource = new CancellationTokenSource();
            _engineRunning = true;
            var token = _tokenSource.Token;
            Task.Run(() => EngineLoop(token), token);
        }

        /// <summary>
        /// Blocks on _resetEvent, then sends queued commands one at a time. Dequeue on an empty
        /// queue throws InvalidOperationException, and that exception marks the idle point. After
        /// 500 ms the pending list is requeued, and the inner loop keeps going while there is
        /// anything to send.
        /// </summary>
        private async Task EngineLoop(CancellationToken token)
        {
            while (_engineRunning && !token.IsCancellationRequested)
            {
                _resetEvent.WaitOne();

                UdpMessage udpMessage = null;
                do
                {
                    if (!_engineRunning || token.IsCancellationRequested)
                    {
                        break;
                    }

                    try
                    {
                        lock (_queueLock)
                        {
                            udpMessage = _commandQueue.Dequeue();
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // Each idle pass waits here before requeuing, so unacknowledged commands
                        // are resent roughly every half second plus send time.
                        await Task.Delay(500);
                        if (token.IsCancellationRequested)
                        {
                            break;
                        }
                        // False means nothing was requeued. If SendCommand added work meanwhile,
                        // the loop keeps draining; otherwise it signals Flush and returns to
                        // waiting on _resetEvent.
                        if (!RequeuePendingCommands())
                        {
                            lock (_queueLock)
                            {
                                if (_commandQueue.Count > 0)
                                {
                                    continue;
                                }
                                _flushEvent.Set();
                            }
                            break;
                        }
                        // Something was requeued, so the loop tries dequeuing again.
                        continue;
                    }

                    // The entry is recorded before sending, so a reply that arrives before the
                    // send completes still finds it.
                    AddCommandToPendingAcknowledgement(udpMessage);
                    // ContinueWith runs the ThrottleDelay pause after the send finishes, whether
                    // or not it faulted.
                    await BuildAndSend(udpMessage.Ip, udpMessage.Port, udpMessage.Command).ContinueWith(t => Task.Delay(ThrottleDelay)).Unwrap();
                }
                while (udpMessage != null);

                udpMessage = null;
            }
        }


        /// <summary>
        /// Frames the command as a 10-byte header followed by the payload. Bytes 0-1 come from
        /// RemoteID, byte 2 is the command type, bytes 3-4 are the message type big-endian and byte
        /// 5 is zero. Bytes 6-7 come from a random sequence number, and bytes 8-9 hold the payload
        /// length big-endian. For example, a 3-byte payload gives a 13-byte buffer whose bytes 8-9
        /// are 0x00, 0x03.
        /// </summary>
        private async Task BuildAndSend(string address, int port, AudioDeviceCommand message)
        {
            var msg = new byte[0];
            // The default payload is MessageData as UTF-8. A non-zero SubCommand replaces it with
            // the sub-command bytes built by the helpers above.
            if (message.MessageData != null)
            {
                msg = Encoding.UTF8.GetBytes(message.MessageData);
            }
            if (message.SubCommand != 0)
            {
                if (!string.IsNullOrEmpty(message.MessageData))
                {
                    msg = BuildSubCommandWithData(message);
                }
                else
                {
                    msg = BuildSubCommand(message);
                }

            }

            var length = msg.Length;

            var buffer = new byte[10 + length];
            // Random.Next(65534) returns 0 to 65533, so the sequence number ranges from 1 to
            // 65534.
            var sequenceNumber = (short)(new Random().Next(65534)+1);
            var dataLength = (short) length;
            buffer[0] = (byte) (message.RemoteID & 0xff);
            buffer[1] = (byte) (message.RemoteID & 0xff);
            buffer[2] = (byte) message.CommandType;
            var messageType = (int) message.MessageType;
            
            buffer[3] = (byte) (messageType >> 8);
            buffer[4] = (byte) (messageType);
            buffer[5] = 0x00;
            buffer[6] = (byte) (sequenceNumber & 0xff);
            buffer[7] = (byte) (sequenceNumber & 0xff);
            buffer[8] = (byte) (dataLength >> 8);
            buffer[9] = (byte) dataLength;
            Array.Copy(msg, 0, buffer, 10, msg.Length);

            await Send(address, port, buffer);
        }

        private void OnCorruptMessageReceived(CorruptMessageReceivedMessage message)
        {
            if (message.Command.CommandType == AudioDeviceCommandType.Set)
            {
                // don't resend state commands as they might cause more corruption of received messages
                return;
            }

            Logger.Warning($"Re-sending corrupt command: {message.Command.CommandType} {message.Command.MessageType} to {message.Device.Ip}");
            // The same command object is cleared and resent as a request without data. Because it
            // goes through SendCommand, it replaces a queued command of the same class and type.
            message.Command.MessageData = null;
            message.Command.DataLength = 0;
            SendCommand(message.Command, message.Device);
        }

        /// <summary>
        /// Nothing is recorded for TargetChangePort or when retries are off. An entry equal under
        /// UdpMessage.Equals (IP, command type, message type, sub-command) is not added again,
        /// which also keeps a requeued message from being listed twice.
        /// </summary>
        private void AddCommandToPendingAcknowledgement(UdpMessage udpMessage)
        {
            if (EnableAcknowledgeRetry && udpMessage.Port != TargetChangePort)
            {
                lock (_ackLock)
                {
                    if (!_pendingAckList.Any(m => UdpMessage.Equals(m, udpMessage)))
                    {
                        _pendingAckList.Add(udpMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true whenever the pending list was non-empty, even if every entry has just run
        /// out of retries. Each call raises every entry's RetryCount by one. With
        /// MaxUnacknowledgedRetryCount 2, an entry is requeued at counts 1 and 2 and dropped at 3,
        /// so it is sent three times in all. Requeued entries stay in the list until a reply clears
        /// them.
        /// </summary>
        private bool RequeuePendingCommands()
        {
            if (EnableAcknowledgeRetry && _engineRunning)
            {
                lock (_ackLock)
                {
                    if (_pendingAckList.Count > 0)
                    {
                        var toRemove = new List<UdpMessage>();
                        foreach (var udpMessage in _pendingAckList)
                        {
                            if (++udpMessage.RetryCount > udpMessage.Command.MaxUnacknowledgedRetryCount)
                            {
                                Logger.Debug($"No acknowledgement of command {udpMessage.Ip} {udpMessage.Command.CommandType} {udpMessage.Command.MessageType} {udpMessage.Command.SubCommand} after {udpMessage.Command.MaxUnacknowledgedRetryCount} retries");
                                toRemove.Add(udpMessage);
                                continue;
                            }

                            lock (_queueLock)
                            {
                                _commandQueue.Enqueue(udpMessage);
                            }
                        }
                        if (toRemove.Count > 0)
                        {
                            _pendingAckList.RemoveAll(msg => toRemove.Contains(msg));
                        }
                        Logger.Debug($"AudioDeviceCommandSender: {_pendingAckList.Count} messages pending acknowledgement");
                        return true;
                    }
                }
            }
            return false;
        }
    }
}
