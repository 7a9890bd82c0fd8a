// Replacement of MvvmCross core (not served by any registry): the Messenger plugin's hub, messages
// and subscription tokens.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Plugins.Messenger
{
    /// <summary>How the hub holds a subscriber's delivery action.</summary>
    public enum MvxReference
    {
        /// <summary>The hub holds it weakly; the subscription token keeps it alive.</summary>
        Weak,

        /// <summary>The hub holds it until unsubscribed.</summary>
        Strong
    }

    /// <summary>Base of every message.</summary>
    public abstract class MvxMessage
    {
        /// <summary>Creates the message.</summary>
        protected MvxMessage(object sender)
        {
            Sender = sender;
        }

        /// <summary>The object that published the message.</summary>
        public object Sender { get; }
    }

    /// <summary>
    /// Handle of one subscription. It holds the only strong reference to a weak subscription's action:
    /// dropping the token ends the subscription at the next collection; Dispose ends it at once.
    /// </summary>
    public sealed class MvxSubscriptionToken : IDisposable
    {
        private readonly object _keepAlive;
        private Action _unsubscribe;

        /// <summary>Creates the token.</summary>
        public MvxSubscriptionToken(Guid id, Action unsubscribe, object keepAlive)
        {
            Id = id;
            _unsubscribe = unsubscribe;
            _keepAlive = keepAlive;
        }

        /// <summary>Identifies the subscription.</summary>
        public Guid Id { get; }

        /// <summary>Ends the subscription.</summary>
        public void Dispose()
        {
            Interlocked.Exchange(ref _unsubscribe, null)?.Invoke();
        }
    }

    /// <summary>Publish/subscribe hub.</summary>
    public interface IMvxMessenger
    {
        /// <summary>Subscribes; messages are delivered on the publishing thread.</summary>
        MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        /// <summary>Subscribes; messages are delivered through the main-thread dispatcher.</summary>
        MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        /// <summary>Subscribes; messages are delivered on a thread-pool thread.</summary>
        MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage;

        /// <summary>Ends a subscription.</summary>
        void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage;

        /// <summary>Delivers the message to the subscribers of its runtime type.</summary>
        void Publish<TMessage>(TMessage message) where TMessage : MvxMessage;

        /// <summary>Delivers the message to the subscribers of its runtime type.</summary>
        void Publish(MvxMessage message);
    }

    /// <summary>
    /// Default <see cref="IMvxMessenger"/>. Subscribers are found by the exact runtime type of the message.
    /// A subscriber that throws does not stop delivery to the others; the publisher gets the exception
    /// afterwards (an AggregateException when several threw).
    /// </summary>
    public class MvxMessengerHub : IMvxMessenger
    {
        private readonly object _lock = new object();
        private readonly Dictionary<Type, Dictionary<Guid, Subscription>> _subscriptions = new Dictionary<Type, Dictionary<Guid, Subscription>>();

        /// <inheritdoc/>
        public MvxSubscriptionToken Subscribe<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, action => action());

        /// <inheritdoc/>
        public MvxSubscriptionToken SubscribeOnMainThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, action => MvxMainThreadDispatcherHelper.Current.RequestMainThreadAction(action));

        /// <inheritdoc/>
        public MvxSubscriptionToken SubscribeOnThreadPoolThread<TMessage>(Action<TMessage> deliveryAction, MvxReference reference = MvxReference.Weak, string tag = null)
            where TMessage : MvxMessage
            => Add(deliveryAction, reference, action => Task.Run(() => MvxMainThreadDispatcherHelper.Run(action, true)));

        /// <inheritdoc/>
        public void Unsubscribe<TMessage>(MvxSubscriptionToken mvxSubscriptionId) where TMessage : MvxMessage
        {
            if (mvxSubscriptionId != null)
            {
                Remove(typeof(TMessage), mvxSubscriptionId.Id);
            }
        }

        /// <inheritdoc/>
        public void Publish<TMessage>(TMessage message) where TMessage : MvxMessage
        {
            Publish((MvxMessage)message);
        }

        /// <inheritdoc/>
        public void Publish(MvxMessage message)
        {
            if (message == null)
            {
                throw new ArgumentNullException(nameof(message));
            }

            var messageType = message.GetType();
            List<Subscription> subscribers;
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(messageType, out var byId))
                {
                    return;
                }

                subscribers = byId.Values.ToList();
            }

            List<Exception> failures = null;
            foreach (var subscription in subscribers)
            {
                try
                {
                    if (!subscription.TryDeliver(message))
                    {
                        Remove(messageType, subscription.Id);
                    }
                }
                catch (Exception exception)
                {
                    MvxTrace.Trace(MvxTraceLevel.Error, "Subscriber of {0} failed: {1}", messageType.Name, exception);
                    (failures ?? (failures = new List<Exception>())).Add(exception);
                }
            }

            if (failures?.Count == 1)
            {
                ExceptionDispatchInfo.Capture(failures[0]).Throw();
            }

            if (failures != null)
            {
                throw new AggregateException(failures);
            }
        }

        private MvxSubscriptionToken Add<TMessage>(Action<TMessage> deliveryAction, MvxReference reference, Action<Action> deliver)
            where TMessage : MvxMessage
        {
            if (deliveryAction == null)
            {
                throw new ArgumentNullException(nameof(deliveryAction));
            }

            var subscription = new Subscription<TMessage>(deliveryAction, reference, deliver);
            lock (_lock)
            {
                if (!_subscriptions.TryGetValue(typeof(TMessage), out var byId))
                {
                    _subscriptions[typeof(TMessage)] = byId = new Dictionary<Guid, Subscription>();
                }

                byId[subscription.Id] = subscription;
            }

            return new MvxSubscriptionToken(subscription.Id, () => Remove(typeof(TMessage), subscription.Id), deliveryAction);
        }

        private void Remove(Type messageType, Guid id)
        {
            lock (_lock)
            {
                if (_subscriptions.TryGetValue(messageType, out var byId) && byId.Remove(id) && byId.Count == 0)
                {
                    _subscriptions.Remove(messageType);
                }
            }
        }

        private abstract class Subscription
        {
            public Guid Id { get; } = Guid.NewGuid();

            /// <summary>Delivers the message; false when a weakly held action has been collected.</summary>
            public abstract bool TryDeliver(MvxMessage message);
        }

        private sealed class Subscription<TMessage> : Subscription where TMessage : MvxMessage
        {
            private readonly Action<TMessage> _strong;
            private readonly WeakReference<Action<TMessage>> _weak;
            private readonly Action<Action> _deliver;

            public Subscription(Action<TMessage> action, MvxReference reference, Action<Action> deliver)
            {
                if (reference == MvxReference.Strong)
                {
                    _strong = action;
                }
                else
                {
                    _weak = new WeakReference<Action<TMessage>>(action);
                }

                _deliver = deliver;
            }

            public override bool TryDeliver(MvxMessage message)
            {
                var action = _strong;
                if (action == null && !_weak.TryGetTarget(out action))
                {
                    return false;
                }

                _deliver(() => action((TMessage)message));
                return true;
            }
        }
    }
}
