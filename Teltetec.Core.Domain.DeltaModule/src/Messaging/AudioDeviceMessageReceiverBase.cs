/*
 * Handles the listening lifecycle shared by the UDP receivers and passes their replies on. Init
 * creates a receiver from the provider, subscribes the subclass's MessageReceived and starts
 * listening on the subclass's Port. ReInit stops and disposes that receiver and runs Init again,
 * and Stop unsubscribes, stops and disposes it. Subclasses hand parsed replies to
 * NotifyMessageReceived, which first lets the command sender clear the matching pending
 * acknowledgement and then publishes the message built by MessageFactory.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Domain.DeltaModule.Droid.Model.Messaging;
using Teltetec.Core.Infrastructure.Logging;
using MvvmCross.Plugins.Messenger;
using Sockets.Plugin.Abstractions;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public abstract class AudioDeviceMessageReceiverBase
    {
        /// <summary>
        /// The lock is static, so Init calls are serialized across every receiver subclass, not
        /// just per instance.
        /// </summary>
        private static readonly SemaphoreSlim InitLock = new SemaphoreSlim(1);

        protected readonly IUdpSocketReceiverProvider ReceiverProvider;
        protected readonly IAudioDeviceRepository DeviceRepository;
        protected readonly IMvxMessenger Messenger;
        protected readonly IAudioDeviceCommandSender CommandSender;

        private IUdpSocketReceiver _receiver;
        /// <summary>
        /// Stops Init from starting twice; Stop and ReInit clear it.
        /// </summary>
        private bool initialized;

        public abstract int Port { get; }
        protected abstract void MessageReceived(object sender, UdpSocketMessageReceivedEventArgs args);

        protected AudioDeviceMessageReceiverBase(
            IAudioDeviceRepository deviceRepository, 
            IMvxMessenger messenger,
            IUdpSocketReceiverProvider udpReceiverProvider,
            IAudioDeviceCommandSender commandSender)
        {
            DeviceRepository = deviceRepository;
            Messenger = messenger;
            ReceiverProvider = udpReceiverProvider;
            CommandSender = commandSender;
        }

        /// <summary>
        /// Can be called repeatedly: after a successful start, later calls do nothing. On failure
        /// the exception is logged rather than rethrown, and an attached debugger breaks.
        /// </summary>
        public async Task Init()
        {
            try
            {
                // only allow a single initialization
                await InitLock.WaitAsync().ConfigureAwait(false);

                if (!initialized)
                {
                    // The flag is set before listening starts and cleared again if the start
                    // fails, so a later call retries.
                    initialized = true;
                    try
                    {

                        Logger.Debug($"Initialising {GetType().Name}");
                        // A receiver left over from a failed start is reused rather than created
                        // again, so its handler is not subscribed twice.
                        if (_receiver == null)
                        {
                            CreateNewReceiver();
                        }
                        await _receiver.StartListeningAsync(Port);
                    }
                    catch (Exception e)
                    {
                        Logger.Debug($"Exception initializing AudioDeviceMessageReceiver {GetType().Name} : {e}");
                        initialized = false;
                        if (System.Diagnostics.Debugger.IsAttached)
                        {
                            System.Diagnostics.Debugger.Break();
                        }
                    }
                }
            }

            finally
            {
                // The release sits in finally, so a failed start cannot leave other receivers
                // blocked in Init.
                InitLock.Release();
            }
        }

        /// <summary>
        /// Clears initialized itself, so Init starts listening again even after an earlier
        /// successful start.
        /// </summary>
        public async Task ReInit()
        {
            Logger.Debug($"ReInit for {GetType().Name}");
            if (_receiver != null)
            {
                await _receiver.StopListeningAsync();
                _receiver.Dispose();
                _receiver = null;
            }
            initialized = false;
            await Init();
        }

        /// <summary>
        /// Does nothing unless Init succeeded. The handler is detached before the receiver is
        /// stopped and disposed.
        /// </summary>
        public virtual async Task Stop()
        {
            Logger.Debug($"Stopping {GetType().Name}");
            if (initialized)
            {
                if (_receiver != null)
                {
                    Logger.Debug($"Stopping and disposing receiver for {GetType().Name}");
                    _receiver.MessageReceived -= MessageReceived;
                    // ReSharper disable once PossibleNullReferenceException
                    await _receiver?.StopListeningAsync();
                    // ReSharper disable once PossibleNullReferenceException
                    _receiver?.Dispose();
                    _receiver = null;
                }
                initialized = false;
            }
        }

        protected virtual void CreateNewReceiver()
        {
            Logger.Debug($"Creating new receiver for {GetType().Name}");
            _receiver = ReceiverProvider.Create();
            _receiver.MessageReceived += MessageReceived;
        }

        /// <summary>
        /// The sender is told first, so the in-flight command is cleared even when MessageFactory
        /// returns null for this reply.
        /// </summary>
        protected void NotifyMessageReceived(AudioDeviceCommand message, AudioDevice device)
        {
            CommandSender.MessageReceived(message, device);
            var msg = new MessageFactory().Create(message, device);
            if (msg != null)
            {
                Messenger.Publish(msg);
            }
        }

        /// <summary>
        /// The command sender subscribes to this and resends non-Set commands without their data.
        /// </summary>
        protected void NotifyCorruptMessageReceived(AudioDeviceCommand command, AudioDevice device)
        {
            Messenger.Publish(new CorruptMessageReceivedMessage(this, device, command));
        }
    }
}
