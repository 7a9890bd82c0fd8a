// Replacement of MvvmCross core (not served by any registry): main-thread dispatching, tracing,
// bootstrap actions, the data-consumer contract and the binding mode/trace basics.
using System;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Platform.Core
{
    /// <summary>Runs actions on the UI (main) thread.</summary>
    public interface IMvxMainThreadDispatcher
    {
        /// <summary>Runs the action on the main thread (inline when already there, else queued in order).</summary>
        /// <param name="action">The work to run.</param>
        /// <param name="maskExceptions">When true, an exception thrown by the action is traced and not rethrown.</param>
        /// <returns>True when the action was run or queued.</returns>
        bool RequestMainThreadAction(Action action, bool maskExceptions = true);
    }

    /// <summary>Anything that holds a data context (binding contexts, bound controls).</summary>
    public interface IMvxDataConsumer
    {
        /// <summary>The object bindings read from.</summary>
        object DataContext { get; set; }
    }

    /// <summary>Dispatcher used when no main-thread dispatcher is registered: runs every action at once on the calling thread.</summary>
    public class MvxInlineMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        /// <summary>The shared instance.</summary>
        public static readonly MvxInlineMainThreadDispatcher Instance = new MvxInlineMainThreadDispatcher();

        /// <inheritdoc/>
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            MvxMainThreadDispatcherHelper.Run(action, maskExceptions);
            return true;
        }
    }

    /// <summary>Helpers for dispatcher implementations.</summary>
    public static class MvxMainThreadDispatcherHelper
    {
        /// <summary>The registered main-thread dispatcher, or the inline one when none is registered.</summary>
        public static IMvxMainThreadDispatcher Current
            => Mvx.TryResolve<IMvxMainThreadDispatcher>(out var dispatcher) && dispatcher != null
                ? dispatcher
                : MvxInlineMainThreadDispatcher.Instance;

        /// <summary>Runs the action; when <paramref name="maskExceptions"/> is true an exception is traced instead of thrown.</summary>
        public static void Run(Action action, bool maskExceptions)
        {
            if (!maskExceptions)
            {
                action();
                return;
            }

            try
            {
                action();
            }
            catch (Exception exception)
            {
                MvxTrace.Trace(MvxTraceLevel.Error, "Exception masked in main thread action: {0}", exception);
            }
        }
    }

    /// <summary>Base for objects that marshal work to the main thread.</summary>
    public abstract class MvxMainThreadDispatchingObject
    {
        /// <summary>The registered main-thread dispatcher (inline when none is registered).</summary>
        protected IMvxMainThreadDispatcher Dispatcher => MvxMainThreadDispatcherHelper.Current;

        /// <summary>Runs the action on the main thread through <see cref="Dispatcher"/>.</summary>
        protected void InvokeOnMainThread(Action action, bool maskExceptions = true)
        {
            Dispatcher.RequestMainThreadAction(action, maskExceptions);
        }
    }
}

namespace MvvmCross.Platform.Platform
{
    /// <summary>Severity of a trace message.</summary>
    public enum MvxTraceLevel
    {
        /// <summary>Detail for diagnosis.</summary>
        Diagnostic,

        /// <summary>Something unexpected that was handled.</summary>
        Warning,

        /// <summary>A failure.</summary>
        Error
    }

    /// <summary>Framework trace output, written to <see cref="System.Diagnostics.Trace"/>.</summary>
    public static class MvxTrace
    {
        /// <summary>Writes a formatted message at the given level.</summary>
        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            var text = args == null || args.Length == 0 ? message : string.Format(message, args);
            System.Diagnostics.Trace.WriteLine($"mvx:{level}: {text}");
        }
    }

    /// <summary>An action that setup runs once at start-up (found by scanning the app assemblies).</summary>
    public interface IMvxBootstrapAction
    {
        /// <summary>Does the start-up work.</summary>
        void Run();
    }
}

namespace MvvmCross.Binding
{
    /// <summary>Direction in which a binding moves values.</summary>
    public enum MvxBindingMode
    {
        /// <summary>The target binding's own default.</summary>
        Default,

        /// <summary>Source to target and target to source.</summary>
        TwoWay,

        /// <summary>Source to target on every change.</summary>
        OneWay,

        /// <summary>Source to target once.</summary>
        OneTime,

        /// <summary>Target to source only.</summary>
        OneWayToSource
    }

    /// <summary>Trace output of the binding layer.</summary>
    public static class MvxBindingTrace
    {
        /// <summary>Writes a formatted binding message at the given level.</summary>
        public static void Trace(MvxTraceLevel level, string message, params object[] args)
        {
            MvxTrace.Trace(level, "binding: " + message, args);
        }
    }
}
