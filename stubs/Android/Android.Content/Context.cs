// Plain stand-in for Android's Android.Content (contexts, intents, broadcasts) (the Android host cannot run here).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Util;

namespace Android.Content
{
    /// <summary>Access to the application's resources, services and components; all contexts share one process state.</summary>
    public abstract class Context : Java.Lang.Object
    {
        private static readonly List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> _receivers = new List<(BroadcastReceiver, IntentFilter, Context)>();

        /// <summary>Name of the Wi-Fi manager service.</summary>
        public const string WifiService = "wifi";
        /// <summary>Name of the window manager service.</summary>
        public const string WindowService = "window";
        /// <summary>Name of the layout inflater service.</summary>
        public const string LayoutInflaterService = "layout_inflater";

        /// <summary>The application's resources (values/*.xml).</summary>
        public virtual Resources Resources => Resources.Instance;
        /// <summary>The context's theme.</summary>
        public virtual Resources.Theme Theme => Resources.Instance.AppTheme;
        /// <summary>The application's assets.</summary>
        public virtual AssetManager Assets => AssetManager.Instance;
        /// <summary>The package manager.</summary>
        public virtual PackageManager PackageManager => PackageManager.Instance;
        /// <summary>The content resolver (settings access).</summary>
        public virtual ContentResolver ContentResolver => ContentResolver.Instance;
        /// <summary>The application's context.</summary>
        public virtual Context ApplicationContext => Application.Context;

        /// <summary>Returns a system service by name: "wifi", "window" or "layout_inflater"; null for others.</summary>
        public virtual Java.Lang.Object GetSystemService(string name)
        {
            switch (name)
            {
                case WifiService: return Android.Net.Wifi.WifiManager.Instance;
                case WindowService: return Android.Views.WindowManagerImpl.Instance;
                case LayoutInflaterService: return Android.Views.LayoutInflater.From(this);
                default: return null;
            }
        }

        /// <summary>Reads the attributes of a styleable group from an attribute set.</summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(this, set, attrs);
        /// <summary>Reads the attributes of a styleable group from an attribute set.</summary>
        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs) => new TypedArray(this, set, attrs);

        /// <summary>Looks up a string resource.</summary>
        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>Starts an activity through the host.</summary>
        public virtual void StartActivity(Intent intent) => AndroidHost.Host.StartActivity(this, intent, -1);
        /// <summary>Starts the activity of the given type.</summary>
        public void StartActivity(Type type) => StartActivity(new Intent(this, type));

        /// <summary>Registers a receiver for broadcasts matching the filter; returns null (no sticky broadcast).</summary>
        public Intent RegisterReceiver(BroadcastReceiver receiver, IntentFilter filter)
        {
            lock (_receivers)
            {
                _receivers.RemoveAll(r => r.Receiver == receiver && r.Filter.Actions.SequenceEqual(filter.Actions));
                _receivers.Add((receiver, filter, this));
            }
            return null;
        }

        /// <summary>Unregisters a receiver; throws IllegalArgumentException when it is not registered.</summary>
        public void UnregisterReceiver(BroadcastReceiver receiver)
        {
            lock (_receivers)
            {
                if (_receivers.RemoveAll(r => r.Receiver == receiver) == 0)
                {
                    throw new Java.Lang.IllegalArgumentException("Receiver not registered: " + receiver);
                }
            }
        }

        /// <summary>Delivers a broadcast on the UI loop to every receiver whose filter matches its action.</summary>
        public void SendBroadcast(Intent intent)
        {
            List<(BroadcastReceiver Receiver, IntentFilter Filter, Context Context)> targets;
            lock (_receivers)
            {
                targets = _receivers.Where(r => r.Filter.Actions.Contains(intent.Action)).ToList();
            }
            foreach (var target in targets)
            {
                Looper.MainLooper.Post(() => target.Receiver.OnReceive(target.Context, intent));
            }
        }

        /// <summary>Registers memory/configuration callbacks (the host raises them through AndroidHost.TrimMemory).</summary>
        public void RegisterComponentCallbacks(IComponentCallbacks callback)
        {
            lock (AndroidHost.ComponentCallbacks) { AndroidHost.ComponentCallbacks.Add(callback); }
        }

        /// <summary>Unregisters memory/configuration callbacks.</summary>
        public void UnregisterComponentCallbacks(IComponentCallbacks callback)
        {
            lock (AndroidHost.ComponentCallbacks) { AndroidHost.ComponentCallbacks.Remove(callback); }
        }
    }

    /// <summary>A plain context of the process.</summary>
    internal sealed class ContextImpl : Context { }

    /// <summary>A context delegating to a base context.</summary>
    public class ContextWrapper : Context
    {
        /// <summary>Wraps a base context.</summary>
        public ContextWrapper(Context baseContext) { BaseContext = baseContext; }
        /// <summary>The wrapped context.</summary>
        public Context BaseContext { get; private set; }
    }

    /// <summary>A description of an operation: an action, data, a target component and extras.</summary>
    public class Intent : Java.Lang.Object
    {
        /// <summary>Standard "view" action.</summary>
        public const string ActionView = "android.intent.action.VIEW";

        /// <summary>An empty intent.</summary>
        public Intent() { }
        /// <summary>An intent with an action.</summary>
        public Intent(string action) { Action = action; }
        /// <summary>An intent with an action and data.</summary>
        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
        /// <summary>An explicit intent for a component (activity) type.</summary>
        public Intent(Context packageContext, Type type) { ComponentType = type; }

        /// <summary>The action.</summary>
        public string Action { get; set; }
        /// <summary>The data URI.</summary>
        public Android.Net.Uri Data { get; set; }
        /// <summary>The target component (activity) type, for explicit intents.</summary>
        public Type ComponentType { get; set; }
        /// <summary>The launch flags.</summary>
        public ActivityFlags Flags { get; set; }
        /// <summary>The extras.</summary>
        public Bundle Extras { get; } = new Bundle();
        /// <summary>When set, the host answers this intent (e.g. a sign-in screen) by calling it for the result code and data.</summary>
        public Func<Tuple<Result, Intent>> ExternalResult { get; set; }

        /// <summary>Adds launch flags.</summary>
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
        /// <summary>Replaces the launch flags.</summary>
        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        /// <summary>Adds a string extra.</summary>
        public Intent PutExtra(string name, string value) { Extras.PutString(name, value); return this; }
        /// <summary>Adds an int extra.</summary>
        public Intent PutExtra(string name, int value) { Extras.PutInt(name, value); return this; }
        /// <summary>Adds a boolean extra.</summary>
        public Intent PutExtra(string name, bool value) { Extras.PutBoolean(name, value); return this; }
        /// <summary>Whether an extra is present.</summary>
        public bool HasExtra(string name) => Extras.ContainsKey(name);
        /// <summary>Reads a string extra.</summary>
        public string GetStringExtra(string name) => Extras.GetString(name);
        /// <summary>Reads an int extra.</summary>
        public int GetIntExtra(string name, int defaultValue) => Extras.GetInt(name, defaultValue);
        /// <summary>Reads a boolean extra.</summary>
        public bool GetBooleanExtra(string name, bool defaultValue) => Extras.GetBoolean(name, defaultValue);

        /// <summary>The component that would handle this intent, or null when none does.</summary>
        public ComponentName ResolveActivity(PackageManager pm) => pm.ResolveActivity(this, 0) == null ? null : new ComponentName(Action ?? ComponentType?.FullName);

        /// <inheritdoc/>
        public override string ToString() => $"Intent {{ act={Action} dat={Data} cmp={ComponentType?.Name} flg={Flags} }}";
    }

    /// <summary>Matches intents by action.</summary>
    public class IntentFilter : Java.Lang.Object
    {
        /// <summary>A filter for one action.</summary>
        public IntentFilter(string action) { Actions.Add(action); }
        /// <summary>The matched actions.</summary>
        public IList<string> Actions { get; } = new List<string>();
    }

    /// <summary>Receives broadcast intents.</summary>
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        /// <summary>Creates the receiver.</summary>
        protected BroadcastReceiver() { }
        /// <summary>Called on the UI loop for each matching broadcast.</summary>
        public abstract void OnReceive(Context context, Intent intent);
    }

    /// <summary>Declares a manifest broadcast receiver.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class BroadcastReceiverAttribute : Attribute
    {
        /// <summary>Whether the receiver is enabled.</summary>
        public bool Enabled { get; set; }
    }

    /// <summary>Configuration and memory callbacks.</summary>
    public interface IComponentCallbacks : Android.Runtime.IJavaObject
    {
        /// <summary>The configuration changed.</summary>
        void OnConfigurationChanged(Configuration newConfig);
        /// <summary>The system is low on memory.</summary>
        void OnLowMemory();
    }

    /// <summary>Adds trim-memory levels (the host raises UiHidden when the app goes to the background).</summary>
    public interface IComponentCallbacks2 : IComponentCallbacks
    {
        /// <summary>Memory should be trimmed to the given level.</summary>
        void OnTrimMemory(TrimMemory level);
    }

    /// <summary>Trim-memory levels.</summary>
    public enum TrimMemory
    {
        RunningModerate = 5, RunningLow = 10, RunningCritical = 15, UiHidden = 20, Background = 40, Moderate = 60, Complete = 80
    }

    /// <summary>Intent launch flags.</summary>
    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000, ClearTop = 0x04000000, SingleTop = 0x20000000, NewTask = 0x10000000, ClearTask = 0x00008000
    }

    /// <summary>Access to system settings (see Android.Provider.Settings).</summary>
    public sealed class ContentResolver : Java.Lang.Object
    {
        internal static readonly ContentResolver Instance = new ContentResolver();
        private ContentResolver() { }
    }

    /// <summary>Names a component that handles an intent.</summary>
    public sealed class ComponentName : Java.Lang.Object
    {
        /// <summary>Creates the name.</summary>
        public ComponentName(string className) { ClassName = className; }
        /// <summary>The class name.</summary>
        public string ClassName { get; }
    }

    /// <summary>Clipboard / drag data (the app always passes null).</summary>
    public sealed class ClipData : Java.Lang.Object { }
}
