// Replacement of MvvmCross core (not served by any registry): weak event subscriptions and the
// WeakSubscribe extensions.
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace MvvmCross.Platform.WeakSubscription
{
    /// <summary>
    /// Subscription to an event that does not let the source keep the subscriber alive. The source holds
    /// only a relay with a weak reference to this subscription; this object holds the handler (so the
    /// subscriber keeps it alive by keeping this object). Once this object is collected, the relay
    /// detaches itself at the next event. <see cref="Dispose"/> detaches at once.
    /// </summary>
    public class MvxWeakEventSubscription<TSource, TEventArgs> : IDisposable where TSource : class
    {
        private readonly Relay _relay;
        private EventHandler<TEventArgs> _eventHandler;

        /// <summary>Subscribes <paramref name="eventHandler"/> to the event named <paramref name="eventName"/> of the source.</summary>
        public MvxWeakEventSubscription(TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            : this(source, FindEvent(source, eventName), eventHandler)
        {
        }

        /// <summary>Subscribes <paramref name="eventHandler"/> to the given event of the source.</summary>
        protected MvxWeakEventSubscription(TSource source, EventInfo eventInfo, EventHandler<TEventArgs> eventHandler)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            _eventHandler = eventHandler ?? throw new ArgumentNullException(nameof(eventHandler));
            _relay = new Relay(this, source, eventInfo);
        }

        /// <summary>Detaches from the source.</summary>
        public void Dispose()
        {
            _eventHandler = null;
            _relay.Detach();
        }

        private static EventInfo FindEvent(TSource source, string eventName)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }

            // Events declared on an interface (or one of its base interfaces) are found there, others on the runtime type.
            var declared = typeof(TSource);
            var eventInfo = declared.GetEvent(eventName)
                            ?? declared.GetInterfaces().Select(i => i.GetEvent(eventName)).FirstOrDefault(e => e != null)
                            ?? source.GetType().GetEvent(eventName);
            return eventInfo ?? throw new ArgumentException($"{declared.Name} has no public event {eventName}", nameof(eventName));
        }

        private sealed class Relay
        {
            private static readonly MethodInfo OnEventMethod = typeof(Relay).GetMethod(nameof(OnEvent));

            private readonly WeakReference<MvxWeakEventSubscription<TSource, TEventArgs>> _owner;
            private readonly WeakReference<TSource> _source;
            private readonly EventInfo _eventInfo;
            private readonly Delegate _handler;
            private bool _attached;

            public Relay(MvxWeakEventSubscription<TSource, TEventArgs> owner, TSource source, EventInfo eventInfo)
            {
                _owner = new WeakReference<MvxWeakEventSubscription<TSource, TEventArgs>>(owner);
                _source = new WeakReference<TSource>(source);
                _eventInfo = eventInfo;
                _handler = Delegate.CreateDelegate(eventInfo.EventHandlerType, this, OnEventMethod);
                eventInfo.AddEventHandler(source, _handler);
                _attached = true;
            }

            public void OnEvent(object sender, TEventArgs args)
            {
                if (_owner.TryGetTarget(out var owner))
                {
                    owner._eventHandler?.Invoke(sender, args);
                }
                else
                {
                    Detach();
                }
            }

            public void Detach()
            {
                lock (this)
                {
                    if (!_attached)
                    {
                        return;
                    }

                    _attached = false;
                }

                if (_source.TryGetTarget(out var source))
                {
                    _eventInfo.RemoveEventHandler(source, _handler);
                }
            }
        }
    }

    /// <summary>Weak subscription to an event of type <see cref="EventHandler"/>.</summary>
    public class MvxWeakEventSubscription<TSource> : MvxWeakEventSubscription<TSource, EventArgs> where TSource : class
    {
        /// <summary>Subscribes <paramref name="eventHandler"/> to the event named <paramref name="eventName"/> of the source.</summary>
        public MvxWeakEventSubscription(TSource source, string eventName, EventHandler eventHandler)
            : base(source, eventName, new EventHandler<EventArgs>(eventHandler ?? throw new ArgumentNullException(nameof(eventHandler))))
        {
        }
    }

    /// <summary>Weak subscription to <see cref="INotifyPropertyChanged.PropertyChanged"/>.</summary>
    public class MvxNotifyPropertyChangedEventSubscription : MvxWeakEventSubscription<INotifyPropertyChanged, PropertyChangedEventArgs>
    {
        /// <summary>Subscribes the handler to the source's PropertyChanged.</summary>
        public MvxNotifyPropertyChangedEventSubscription(INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
            : base(source, nameof(INotifyPropertyChanged.PropertyChanged), eventHandler)
        {
        }
    }

    /// <summary>Weak subscription to <see cref="INotifyCollectionChanged.CollectionChanged"/>.</summary>
    public class MvxNotifyCollectionChangedEventSubscription : MvxWeakEventSubscription<INotifyCollectionChanged, NotifyCollectionChangedEventArgs>
    {
        /// <summary>Subscribes the handler to the source's CollectionChanged.</summary>
        public MvxNotifyCollectionChangedEventSubscription(INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
            : base(source, nameof(INotifyCollectionChanged.CollectionChanged), eventHandler)
        {
        }
    }

    /// <summary>WeakSubscribe extensions; keep the returned subscription for as long as events are wanted.</summary>
    public static class MvxWeakSubscriptionExtensions
    {
        /// <summary>Weakly subscribes to PropertyChanged.</summary>
        public static MvxNotifyPropertyChangedEventSubscription WeakSubscribe(this INotifyPropertyChanged source, EventHandler<PropertyChangedEventArgs> eventHandler)
            => new MvxNotifyPropertyChangedEventSubscription(source, eventHandler);

        /// <summary>Weakly subscribes to CollectionChanged.</summary>
        public static MvxNotifyCollectionChangedEventSubscription WeakSubscribe(this INotifyCollectionChanged source, EventHandler<NotifyCollectionChangedEventArgs> eventHandler)
            => new MvxNotifyCollectionChangedEventSubscription(source, eventHandler);

        /// <summary>Weakly subscribes to a named <see cref="EventHandler"/> event.</summary>
        public static MvxWeakEventSubscription<TSource> WeakSubscribe<TSource>(this TSource source, string eventName, EventHandler eventHandler)
            where TSource : class
            => new MvxWeakEventSubscription<TSource>(source, eventName, eventHandler);

        /// <summary>Weakly subscribes to a named <see cref="EventHandler{TEventArgs}"/> event.</summary>
        public static MvxWeakEventSubscription<TSource, TEventArgs> WeakSubscribe<TSource, TEventArgs>(this TSource source, string eventName, EventHandler<TEventArgs> eventHandler)
            where TSource : class
            => new MvxWeakEventSubscription<TSource, TEventArgs>(source, eventName, eventHandler);
    }
}
