// Replaces the maker's missing Teltetec.Core.Infrastructure.EventBus.EventBus (calls in Raldalia.Application App.cs).
using System;
using System.Collections.Generic;
using System.Linq;
using MvvmCross.Platform;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Infrastructure.EventBus
{
    /// <summary>
    /// Delivers domain events synchronously to the registered listeners and to the handlers
    /// registered for the event's type. Handlers are built per event through <see cref="Factory"/>
    /// (IoC construction by default), so they get their dependencies injected.
    /// </summary>
    public static class EventBus
    {
        private static readonly object Sync = new object();
        private static List<IEventListener> _listeners = new List<IEventListener>();
        private static List<Registration> _handlers = new List<Registration>();
        private static HashSet<Type> _ignored = new HashSet<Type>();

        /// <summary>Builds listeners and handlers from their types; defaults to <c>Mvx.IocConstruct</c>.</summary>
        public static Func<Type, object> Factory { get; set; } = Mvx.IocConstruct;

        /// <summary>Adds a listener that receives every event that is not ignored.</summary>
        public static void RegisterEventListener(IEventListener listener)
        {
            if (listener == null)
            {
                throw new ArgumentNullException(nameof(listener));
            }
            lock (Sync)
            {
                if (!_listeners.Contains(listener))
                {
                    _listeners = new List<IEventListener>(_listeners) { listener };
                }
            }
        }

        /// <summary>Builds a listener through <see cref="Factory"/> and adds it.</summary>
        public static void RegisterEventListener<TListener>() where TListener : IEventListener
        {
            RegisterEventListener((IEventListener)Factory(typeof(TListener)));
        }

        /// <summary>
        /// Has a new <typeparamref name="THandler"/> handle each <typeparamref name="TEvent"/> (and events
        /// derived from it) raised from now on, through its <c>IHandles&lt;TEvent&gt;</c> (or a public
        /// <c>Handle</c> method taking the event). A handler with no such method is not registered.
        /// </summary>
        public static void RegisterEventHandler<THandler, TEvent>() where THandler : class where TEvent : IDomainEvent
        {
            Action<IDomainEvent> deliver;
            if (typeof(IHandles<TEvent>).IsAssignableFrom(typeof(THandler)))
            {
                deliver = e => ((IHandles<TEvent>)Factory(typeof(THandler))).Handle((TEvent)e);
            }
            else
            {
                var method = typeof(THandler).GetMethods().FirstOrDefault(m => m.Name == "Handle"
                    && m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsAssignableFrom(typeof(TEvent)));
                if (method == null)
                {
                    Logger.Warning($"{typeof(THandler).Name} cannot handle {typeof(TEvent).Name}; not registered for it");
                    return;
                }
                deliver = e => method.Invoke(Factory(typeof(THandler)), new object[] { e });
            }
            lock (Sync)
            {
                _handlers = new List<Registration>(_handlers)
                {
                    new Registration { EventType = typeof(TEvent), HandlerType = typeof(THandler), Deliver = deliver }
                };
            }
        }

        /// <summary>Keeps events of <typeparamref name="TEvent"/> (and derived types) away from the listeners.</summary>
        public static void Ignore<TEvent>() where TEvent : IDomainEvent
        {
            lock (Sync)
            {
                _ignored = new HashSet<Type>(_ignored) { typeof(TEvent) };
            }
        }

        /// <summary>
        /// Delivers the event to the listeners (unless ignored) and to every handler registered for
        /// its runtime type, its base types or its interfaces. A failing receiver is logged and the
        /// others still run.
        /// </summary>
        public static void Raise(IDomainEvent domainEvent)
        {
            if (domainEvent == null)
            {
                throw new ArgumentNullException(nameof(domainEvent));
            }
            List<IEventListener> listeners;
            List<Registration> handlers;
            HashSet<Type> ignored;
            lock (Sync)
            {
                listeners = _listeners;
                handlers = _handlers;
                ignored = _ignored;
            }

            var type = domainEvent.GetType();
            if (!ignored.Any(t => t.IsAssignableFrom(type)))
            {
                foreach (var listener in listeners)
                {
                    Deliver(() => listener.OnEvent(domainEvent), listener.GetType(), type);
                }
            }
            foreach (var handler in handlers.Where(h => h.EventType.IsAssignableFrom(type)))
            {
                Deliver(() => handler.Deliver(domainEvent), handler.HandlerType, type);
            }
        }

        private sealed class Registration
        {
            public Type EventType;
            public Type HandlerType;
            public Action<IDomainEvent> Deliver;
        }

        private static void Deliver(Action action, Type receiver, Type eventType)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Logger.Error($"Delivering {eventType.Name} to {receiver.Name} failed: {ex}");
            }
        }
    }
}
