// Plain stand-in for Android's Android.App (application, manifest attributes, dialogs) (the Android host cannot run here).
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    /// <summary>The application object; its static Context is the process-wide context.</summary>
    public class Application : ContextWrapper
    {
        private static Application _instance;
        private static Context _fallback;
        private readonly List<IActivityLifecycleCallbacks> _lifecycleCallbacks = new List<IActivityLifecycleCallbacks>();

        /// <summary>Creates the application; it becomes Application.Context.</summary>
        public Application() : base(new ContextImpl()) { _instance = this; }
        /// <summary>Wraps a Java peer (none here): same as the parameterless constructor.</summary>
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : this() { }

        /// <summary>The application context (a plain process context until an Application is created).</summary>
        public static Context Context => (Context)_instance ?? (_fallback ?? (_fallback = new ContextImpl()));
        internal static Application Instance => _instance;
        /// <inheritdoc/>
        public override Context ApplicationContext => this;

        /// <summary>Called when the process starts.</summary>
        public virtual void OnCreate() { }
        /// <summary>Called when the process ends.</summary>
        public virtual void OnTerminate() { }

        /// <summary>Registers callbacks raised on every activity lifecycle step.</summary>
        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (_lifecycleCallbacks) { _lifecycleCallbacks.Add(callback); } }
        /// <summary>Unregisters lifecycle callbacks.</summary>
        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback) { lock (_lifecycleCallbacks) { _lifecycleCallbacks.Remove(callback); } }

        internal static void Dispatch(Action<IActivityLifecycleCallbacks> call)
        {
            if (_instance == null)
            {
                return;
            }
            IActivityLifecycleCallbacks[] callbacks;
            lock (_instance._lifecycleCallbacks) { callbacks = _instance._lifecycleCallbacks.ToArray(); }
            Array.ForEach(callbacks, call);
        }

        /// <summary>Activity lifecycle callbacks.</summary>
        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            /// <summary>After OnCreate.</summary>
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            /// <summary>After OnStart.</summary>
            void OnActivityStarted(Activity activity);
            /// <summary>After OnResume.</summary>
            void OnActivityResumed(Activity activity);
            /// <summary>After OnPause.</summary>
            void OnActivityPaused(Activity activity);
            /// <summary>After OnStop.</summary>
            void OnActivityStopped(Activity activity);
            /// <summary>While saving state.</summary>
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            /// <summary>After OnDestroy.</summary>
            void OnActivityDestroyed(Activity activity);
        }
    }

    /// <summary>Declares the application class in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Assembly)]
    public sealed class ApplicationAttribute : Attribute
    {
        /// <summary>Java class name.</summary>
        public string Name { get; set; }
    }

    /// <summary>Declares an activity in the manifest; the host honours MainLauncher, NoHistory and LaunchMode.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        /// <summary>Java class name.</summary>
        public string Name { get; set; }
        /// <summary>Title.</summary>
        public string Label { get; set; }
        /// <summary>Started when the app starts.</summary>
        public bool MainLauncher { get; set; }
        /// <summary>Icon resource.</summary>
        public string Icon { get; set; }
        /// <summary>Theme resource.</summary>
        public string Theme { get; set; }
        /// <summary>Removed from the stack once another activity is started from it.</summary>
        public bool NoHistory { get; set; }
        /// <summary>Screen orientation.</summary>
        public ScreenOrientation ScreenOrientation { get; set; }
        /// <summary>Launch mode.</summary>
        public LaunchMode LaunchMode { get; set; }
        /// <summary>Keyboard mode.</summary>
        public SoftInput WindowSoftInputMode { get; set; }
    }

    /// <summary>Declares the broadcasts a receiver takes in the manifest.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class IntentFilterAttribute : Attribute
    {
        /// <summary>A filter of actions.</summary>
        public IntentFilterAttribute(string[] actions) { Actions = actions; }
        /// <summary>The actions.</summary>
        public string[] Actions { get; }
    }

    /// <summary>Activity result codes.</summary>
    public enum Result
    {
        Canceled = 0, Ok = -1, FirstUser = 1
    }

    /// <summary>A dialog; shown dialogs are listed in AndroidHost.Dialogs for the host to read and answer.</summary>
    public class Dialog : Java.Lang.Object
    {
        /// <summary>A dialog of a context.</summary>
        public Dialog(Context context) { Context = context; }
        /// <summary>The context.</summary>
        public Context Context { get; }
        /// <summary>The title.</summary>
        public string Title { get; private set; }
        /// <summary>The message.</summary>
        public string Message { get; protected set; }
        /// <summary>The content view, if any.</summary>
        public View ContentView { get; protected set; }
        /// <summary>Whether Back cancels it.</summary>
        public bool Cancelable { get; set; } = true;
        /// <summary>Whether it is shown.</summary>
        public bool IsShowing { get; private set; }
        /// <summary>Raised when dismissed.</summary>
        public event EventHandler DismissEvent;
        /// <summary>Raised when cancelled.</summary>
        public event EventHandler CancelEvent;

        /// <summary>Sets the title.</summary>
        public void SetTitle(string title) => Title = title;
        /// <summary>Sets the content view.</summary>
        public void SetContentView(View view) => ContentView = view;

        /// <summary>Shows the dialog (adds it to AndroidHost.Dialogs).</summary>
        public virtual void Show()
        {
            if (!IsShowing)
            {
                IsShowing = true;
                lock (AndroidHost.Dialogs) { AndroidHost.Dialogs.Add(this); }
            }
        }

        /// <summary>Closes the dialog.</summary>
        public void Dismiss()
        {
            if (IsShowing)
            {
                IsShowing = false;
                lock (AndroidHost.Dialogs) { AndroidHost.Dialogs.Remove(this); }
                DismissEvent?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Cancels (as Back does when cancelable), then dismisses.</summary>
        public void Cancel()
        {
            CancelEvent?.Invoke(this, EventArgs.Empty);
            Dismiss();
        }

        /// <inheritdoc/>
        public override string ToString() => $"{Title}: {Message}";
    }

    /// <summary>A dialog with a title, a message, an optional view and up to three buttons (<see cref="Click"/> answers it).</summary>
    public class AlertDialog : Dialog
    {
        private readonly Dictionary<DialogButtonType, (string Text, EventHandler<DialogClickEventArgs> Handler)> _buttons = new Dictionary<DialogButtonType, (string, EventHandler<DialogClickEventArgs>)>();

        /// <summary>An empty alert.</summary>
        protected AlertDialog(Context context) : base(context) { }

        /// <summary>The buttons' texts.</summary>
        public IDictionary<DialogButtonType, string> Buttons { get { var d = new Dictionary<DialogButtonType, string>(); foreach (var b in _buttons) { d[b.Key] = b.Value.Text; } return d; } }

        /// <summary>Presses a button: runs its handler and dismisses.</summary>
        public void Click(DialogButtonType which)
        {
            if (_buttons.TryGetValue(which, out var button))
            {
                button.Handler?.Invoke(this, new DialogClickEventArgs((int)which));
            }
            Dismiss();
        }

        /// <inheritdoc/>
        public override string ToString() => base.ToString() + " [" + string.Join(" | ", System.Linq.Enumerable.Select(_buttons.Values, b => b.Text)) + "]";

        /// <summary>Builds alert dialogs.</summary>
        public class Builder : Java.Lang.Object
        {
            private readonly AlertDialog _dialog;
            /// <summary>A builder for a context.</summary>
            public Builder(Context context) { _dialog = new AlertDialog(context); }
            /// <summary>Sets the title.</summary>
            public Builder SetTitle(string title) { _dialog.SetTitle(title); return this; }
            /// <summary>Sets the message.</summary>
            public Builder SetMessage(string message) { _dialog.Message = message; return this; }
            /// <summary>Sets a view below the message (e.g. an EditText for input).</summary>
            public Builder SetView(View view) { _dialog.ContentView = view; return this; }
            /// <summary>Sets whether Back cancels.</summary>
            public Builder SetCancelable(bool cancelable) { _dialog.Cancelable = cancelable; return this; }
            /// <summary>Adds the positive button.</summary>
            public Builder SetPositiveButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Positive, text, handler);
            /// <summary>Adds the negative button.</summary>
            public Builder SetNegativeButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Negative, text, handler);
            /// <summary>Adds the neutral button.</summary>
            public Builder SetNeutralButton(string text, EventHandler<DialogClickEventArgs> handler) => Button(DialogButtonType.Neutral, text, handler);
            /// <summary>The dialog.</summary>
            public AlertDialog Create() => _dialog;
            /// <summary>Creates and shows the dialog.</summary>
            public AlertDialog Show() { _dialog.Show(); return _dialog; }
            private Builder Button(DialogButtonType which, string text, EventHandler<DialogClickEventArgs> handler) { _dialog._buttons[which] = (text, handler); return this; }
        }
    }
}

namespace Android.Content
{
    /// <summary>Dialog buttons.</summary>
    public enum DialogButtonType
    {
        Positive = -1, Negative = -2, Neutral = -3
    }

    /// <summary>Dialog button click data.</summary>
    public class DialogClickEventArgs : EventArgs
    {
        /// <summary>Creates the data.</summary>
        public DialogClickEventArgs(int which) { Which = which; }
        /// <summary>The button (DialogButtonType value).</summary>
        public int Which { get; }
    }
}
