// Replacement of MvvmCross core (not served by any registry): MvxCommand, MvxCommand<T>,
// MvxAsyncCommand and MvxAsyncCommand<T>.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;

namespace MvvmCross.Core.ViewModels
{
    /// <summary>A command that can be run without a parameter and can announce CanExecute changes.</summary>
    public interface IMvxCommand : ICommand
    {
        /// <summary>Raises <see cref="ICommand.CanExecuteChanged"/>.</summary>
        void RaiseCanExecuteChanged();

        /// <summary>Runs the command without a parameter.</summary>
        void Execute();

        /// <summary>Whether the command can run without a parameter.</summary>
        bool CanExecute();
    }

    /// <summary>A command with a typed parameter.</summary>
    public interface IMvxCommand<T> : IMvxCommand
    {
        /// <summary>Runs the command.</summary>
        void Execute(T parameter);

        /// <summary>Whether the command can run.</summary>
        bool CanExecute(T parameter);
    }

    /// <summary>A command whose work is asynchronous.</summary>
    public interface IMvxAsyncCommand : IMvxCommand
    {
        /// <summary>Runs the command and returns its task (completed at once when it cannot run).</summary>
        Task ExecuteAsync(object parameter = null);
    }

    /// <summary>Shared CanExecuteChanged and parameter handling.</summary>
    public abstract class MvxCommandBase : MvxMainThreadDispatchingObject
    {
        /// <summary>Raised on the main thread when CanExecute may have changed.</summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>Raises <see cref="CanExecuteChanged"/> on the main thread.</summary>
        public void RaiseCanExecuteChanged()
        {
            InvokeOnMainThread(() => CanExecuteChanged?.Invoke(this, EventArgs.Empty));
        }

        /// <summary>Converts a loosely typed parameter; null or an unconvertible value gives default(T).</summary>
        protected static T ToParameter<T>(object parameter)
        {
            if (parameter is T typed)
            {
                return typed;
            }

            if (parameter != null && MvxParameterValues.TryConvert(parameter, typeof(T), out var converted) && converted is T result)
            {
                return result;
            }

            if (parameter != null)
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "Command parameter {0} is not a {1}; using its default", parameter, typeof(T).Name);
            }

            return default(T);
        }
    }

    /// <summary>Synchronous command without a parameter.</summary>
    public class MvxCommand : MvxCommandBase, IMvxCommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>Creates a command that can always run.</summary>
        public MvxCommand(Action execute) : this(execute, null)
        {
        }

        /// <summary>Creates a command guarded by <paramref name="canExecute"/>.</summary>
        public MvxCommand(Action execute, Func<bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter) => CanExecute();

        /// <inheritdoc/>
        public bool CanExecute() => _canExecute == null || _canExecute();

        /// <inheritdoc/>
        public void Execute(object parameter) => Execute();

        /// <summary>Runs the action when the command can run.</summary>
        public void Execute()
        {
            if (CanExecute())
            {
                _execute();
            }
        }
    }

    /// <summary>Synchronous command with a typed parameter.</summary>
    public class MvxCommand<T> : MvxCommandBase, IMvxCommand<T>
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>Creates a command that can always run.</summary>
        public MvxCommand(Action<T> execute) : this(execute, null)
        {
        }

        /// <summary>Creates a command guarded by <paramref name="canExecute"/>.</summary>
        public MvxCommand(Action<T> execute, Func<T, bool> canExecute)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter) => CanExecute(ToParameter<T>(parameter));

        /// <inheritdoc/>
        public bool CanExecute() => CanExecute(default(T));

        /// <inheritdoc/>
        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        /// <inheritdoc/>
        public void Execute(object parameter) => Execute(ToParameter<T>(parameter));

        /// <inheritdoc/>
        public void Execute() => Execute(default(T));

        /// <summary>Runs the action when the command can run.</summary>
        public void Execute(T parameter)
        {
            if (CanExecute(parameter))
            {
                _execute(parameter);
            }
        }
    }

    /// <summary>
    /// Async command core. Without concurrent executions a run in progress makes CanExecute false and
    /// further calls return at once. Execute (fire and forget) traces a failure of the work;
    /// ExecuteAsync returns the task, so its caller sees the failure.
    /// </summary>
    public abstract class MvxAsyncCommandBase : MvxCommandBase
    {
        private readonly bool _allowConcurrentExecutions;
        private int _running;

        /// <summary>Creates the command.</summary>
        protected MvxAsyncCommandBase(bool allowConcurrentExecutions)
        {
            _allowConcurrentExecutions = allowConcurrentExecutions;
        }

        /// <summary>True while at least one run is in progress.</summary>
        public bool IsRunning => Volatile.Read(ref _running) > 0;

        /// <summary>Whether the command may run with the parameter now.</summary>
        protected bool CanExecuteImpl(object parameter)
        {
            return (_allowConcurrentExecutions || !IsRunning) && CanExecuteCore(parameter);
        }

        /// <summary>Runs the work when allowed; returns its task.</summary>
        protected async Task ExecuteAsyncImpl(object parameter)
        {
            if (!CanExecuteCore(parameter))
            {
                return;
            }

            if (_allowConcurrentExecutions)
            {
                Interlocked.Increment(ref _running);
            }
            else if (Interlocked.CompareExchange(ref _running, 1, 0) != 0)
            {
                return;
            }
            else
            {
                RaiseCanExecuteChanged();
            }

            try
            {
                await ExecuteCore(parameter).ConfigureAwait(true);
            }
            finally
            {
                Interlocked.Decrement(ref _running);
                if (!_allowConcurrentExecutions)
                {
                    RaiseCanExecuteChanged();
                }
            }
        }

        /// <summary>Starts the work without waiting; a failure is traced.</summary>
        protected async void ExecuteAndForget(object parameter)
        {
            try
            {
                await ExecuteAsyncImpl(parameter).ConfigureAwait(true);
            }
            catch (Exception exception)
            {
                MvxTrace.Trace(MvxTraceLevel.Error, "Async command {0} failed: {1}", GetType().Name, exception);
            }
        }

        /// <summary>The user's CanExecute.</summary>
        protected abstract bool CanExecuteCore(object parameter);

        /// <summary>The user's work.</summary>
        protected abstract Task ExecuteCore(object parameter);
    }

    /// <summary>Async command without a parameter.</summary>
    public class MvxAsyncCommand : MvxAsyncCommandBase, IMvxAsyncCommand
    {
        private readonly Func<Task> _execute;
        private readonly Func<bool> _canExecute;

        /// <summary>Creates the command; see <see cref="MvxAsyncCommandBase"/> for concurrency.</summary>
        public MvxAsyncCommand(Func<Task> execute, Func<bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter) => CanExecuteImpl(parameter);

        /// <inheritdoc/>
        public bool CanExecute() => CanExecuteImpl(null);

        /// <inheritdoc/>
        public void Execute(object parameter) => ExecuteAndForget(parameter);

        /// <inheritdoc/>
        public void Execute() => ExecuteAndForget(null);

        /// <inheritdoc/>
        public Task ExecuteAsync(object parameter = null) => ExecuteAsyncImpl(parameter);

        /// <inheritdoc/>
        protected override bool CanExecuteCore(object parameter) => _canExecute == null || _canExecute();

        /// <inheritdoc/>
        protected override Task ExecuteCore(object parameter) => _execute() ?? Task.CompletedTask;
    }

    /// <summary>Async command with a typed parameter.</summary>
    public class MvxAsyncCommand<T> : MvxAsyncCommandBase, IMvxAsyncCommand, IMvxCommand<T>
    {
        private readonly Func<T, Task> _execute;
        private readonly Func<T, bool> _canExecute;

        /// <summary>Creates the command; see <see cref="MvxAsyncCommandBase"/> for concurrency.</summary>
        public MvxAsyncCommand(Func<T, Task> execute, Func<T, bool> canExecute = null, bool allowConcurrentExecutions = false)
            : base(allowConcurrentExecutions)
        {
            _execute = execute ?? throw new ArgumentNullException(nameof(execute));
            _canExecute = canExecute;
        }

        /// <inheritdoc/>
        public bool CanExecute(object parameter) => CanExecuteImpl(parameter);

        /// <inheritdoc/>
        public bool CanExecute() => CanExecuteImpl(null);

        /// <inheritdoc/>
        public bool CanExecute(T parameter) => CanExecuteImpl(parameter);

        /// <inheritdoc/>
        public void Execute(object parameter) => ExecuteAndForget(parameter);

        /// <inheritdoc/>
        public void Execute() => ExecuteAndForget(null);

        /// <inheritdoc/>
        public void Execute(T parameter) => ExecuteAndForget(parameter);

        /// <inheritdoc/>
        public Task ExecuteAsync(object parameter = null) => ExecuteAsyncImpl(parameter);

        /// <summary>Runs the command and returns its task.</summary>
        public Task ExecuteAsync(T parameter) => ExecuteAsyncImpl(parameter);

        /// <inheritdoc/>
        protected override bool CanExecuteCore(object parameter) => _canExecute == null || _canExecute(ToParameter<T>(parameter));

        /// <inheritdoc/>
        protected override Task ExecuteCore(object parameter) => _execute(ToParameter<T>(parameter)) ?? Task.CompletedTask;
    }
}
