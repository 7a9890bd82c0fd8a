// Plain stand-in for the Android system side: the host interface that starts the app, keeps the activity stack and drives lifecycles (the Android host cannot run here).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.App
{
    /// <summary>What the system does with activity requests; Android.Host may install its own (default: <see cref="ActivityStack"/>).</summary>
    public interface IActivityHost
    {
        /// <summary>Starts the activity an intent names (requestCode &gt;= 0: the result goes back to the caller).</summary>
        void StartActivity(Context from, Intent intent, int requestCode);
        /// <summary>Closes an activity.</summary>
        void Finish(Activity activity);
    }

    /// <summary>
    /// The host's handle on the stand-in Android: start the app with <see cref="Start"/>, drive it through <see cref="Host"/>
    /// (an <see cref="ActivityStack"/> by default) and pump <see cref="Looper.MainLooper"/>; read <see cref="Dialogs"/>,
    /// <see cref="Toasts"/> and <see cref="ExternalIntents"/>; queue sign-in answers in <see cref="Answers"/>.
    /// </summary>
    public static class AndroidHost
    {
        /// <summary>The activity manager.</summary>
        public static IActivityHost Host { get; set; } = new ActivityStack();

        /// <summary>
        /// Answers for sign-in screens (Facebook, Google), taken in order: "ok &lt;token or auth code&gt;", "cancel" or
        /// "error &lt;message&gt;". With the queue empty a sign-in is cancelled.
        /// </summary>
        public static ConcurrentQueue<string> Answers { get; } = new ConcurrentQueue<string>();

        /// <summary>The dialogs being shown (answer with AlertDialog.Click or Dialog.Cancel).</summary>
        public static List<Dialog> Dialogs { get; } = new List<Dialog>();
        /// <summary>Every toast shown, in order.</summary>
        public static List<string> Toasts { get; } = new List<string>();
        /// <summary>Intents for other apps (browser, store, settings, sign-in screens) the app started, in order.</summary>
        public static List<Intent> ExternalIntents { get; } = new List<Intent>();
        /// <summary>Whether the soft keyboard is shown (the visible window frame shrinks).</summary>
        public static bool KeyboardShown { get; set; }
        internal static List<IComponentCallbacks> ComponentCallbacks { get; } = new List<IComponentCallbacks>();

        /// <summary>
        /// Starts the app as Android would: makes the calling thread the UI thread, creates the application (the type's
        /// (IntPtr, JniHandleOwnership) or parameterless constructor), runs OnCreate and starts the [Activity(MainLauncher = true)]
        /// activity of its assembly. Pump <see cref="Looper.MainLooper"/> to let it run.
        /// </summary>
        public static Application Start(Type applicationType)
        {
            Looper.MainLooper.Prepare();
            var ctor = applicationType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr), typeof(Android.Runtime.JniHandleOwnership) }, null);
            var app = (Application)(ctor != null ? ctor.Invoke(new object[] { IntPtr.Zero, Android.Runtime.JniHandleOwnership.DoNotTransfer }) : Activator.CreateInstance(applicationType));
            app.OnCreate();
            var launcher = applicationType.Assembly.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                ?? throw new InvalidOperationException($"No [Activity(MainLauncher = true)] in {applicationType.Assembly.GetName().Name}");
            Host.StartActivity(app, new Intent(app, launcher) { Action = "android.intent.action.MAIN" }.AddFlags(ActivityFlags.NewTask), -1);
            return app;
        }

        /// <summary>Raises OnTrimMemory on the registered component callbacks (UiHidden = the app went to the background).</summary>
        public static void TrimMemory(TrimMemory level)
        {
            IComponentCallbacks[] callbacks;
            lock (ComponentCallbacks) { callbacks = ComponentCallbacks.ToArray(); }
            foreach (var callback in callbacks.OfType<IComponentCallbacks2>())
            {
                callback.OnTrimMemory(level);
            }
        }

        /// <summary>Takes the next sign-in answer: (result, payload); an empty queue cancels.</summary>
        public static (Result Result, string Payload) TakeAnswer()
        {
            if (!Answers.TryDequeue(out var answer) || answer.StartsWith("cancel", StringComparison.OrdinalIgnoreCase))
            {
                return (Result.Canceled, null);
            }
            int space = answer.IndexOf(' ');
            string payload = space < 0 ? string.Empty : answer.Substring(space + 1);
            return answer.StartsWith("ok", StringComparison.OrdinalIgnoreCase) ? (Result.Ok, payload) : (Result.FirstUser, payload);
        }
    }

    /// <summary>
    /// The default activity manager: a stack of activities. Starts and finishes run on the UI loop, as on Android.
    /// Honours NoHistory and LaunchMode (SingleTop, SingleTask) of [Activity] and the NewTask|ClearTask, ClearTop and
    /// SingleTop intent flags; delivers activity results; answers external intents that carry an ExternalResult.
    /// </summary>
    public class ActivityStack : IActivityHost
    {
        private readonly List<Activity> _activities = new List<Activity>();

        /// <summary>The activities, bottom first.</summary>
        public IReadOnlyList<Activity> Activities => _activities;
        /// <summary>The activity in front.</summary>
        public Activity Current => _activities.LastOrDefault();
        /// <summary>Raised after the stack changed (an activity started, finished or came back).</summary>
        public event EventHandler Changed;

        /// <inheritdoc/>
        public virtual void StartActivity(Context from, Intent intent, int requestCode) => Looper.MainLooper.Post(() => Launch(from, intent, requestCode));

        /// <inheritdoc/>
        public virtual void Finish(Activity activity) => Looper.MainLooper.Post(() => Remove(activity, true));

        /// <summary>Presses Back on the activity in front; false when there is none.</summary>
        public virtual bool Back()
        {
            var current = Current;
            current?.OnBackPressed();
            return current != null;
        }

        /// <summary>Sends the app to the background: pauses and stops the front activity, then trims memory (UiHidden).</summary>
        public virtual void MoveToBackground()
        {
            if (Current?.State == ActivityState.Resumed)
            {
                Current.PerformPause();
                Current.PerformStop();
            }
            AndroidHost.TrimMemory(TrimMemory.UiHidden);
        }

        /// <summary>Brings the app back: restarts and resumes the front activity.</summary>
        public virtual void MoveToForeground()
        {
            if (Current != null && Current.State != ActivityState.Resumed)
            {
                Current.PerformStart();
                Current.PerformResume();
            }
        }

        /// <summary>Starts an activity now (on the UI thread).</summary>
        protected virtual void Launch(Context from, Intent intent, int requestCode)
        {
            var caller = from as Activity;
            if (intent.ComponentType == null)
            {
                if (intent.ExternalResult == null && intent.Action == "android.intent.action.GET_CONTENT")
                {
                    // The system's file picker answers from AndroidHost.Answers: "ok <file path>" or "cancel".
                    intent.ExternalResult = () =>
                    {
                        var (result, payload) = AndroidHost.TakeAnswer();
                        return Tuple.Create(result, new Intent { Data = result == Result.Ok ? Android.Net.Uri.Parse(payload) : null });
                    };
                }
                lock (AndroidHost.ExternalIntents) { AndroidHost.ExternalIntents.Add(intent); }
                if (intent.ExternalResult != null && caller != null && requestCode >= 0)
                {
                    var answer = intent.ExternalResult();
                    bool front = caller.State == ActivityState.Resumed;
                    if (front) { caller.PerformPause(); }
                    caller.PerformActivityResult(requestCode, answer.Item1, answer.Item2);
                    if (front) { caller.PerformResume(); }
                }
                return;
            }
            var attribute = intent.ComponentType.GetCustomAttribute<ActivityAttribute>();
            var mode = attribute?.LaunchMode ?? Android.Content.PM.LaunchMode.Multiple;
            var previous = Current;
            if (intent.Flags.HasFlag(ActivityFlags.NewTask | ActivityFlags.ClearTask))
            {
                foreach (var old in _activities.ToList())
                {
                    Remove(old, false);
                }
            }
            var existing = _activities.LastOrDefault(a => a.GetType() == intent.ComponentType);
            if (existing != null && (mode == Android.Content.PM.LaunchMode.SingleTask || intent.Flags.HasFlag(ActivityFlags.ClearTop)
                || (existing == previous && (mode == Android.Content.PM.LaunchMode.SingleTop || intent.Flags.HasFlag(ActivityFlags.SingleTop)))))
            {
                foreach (var above in _activities.Skip(_activities.IndexOf(existing) + 1).Reverse().ToList())
                {
                    Remove(above, false);
                }
                existing.PerformNewIntent(intent);
                Bring(existing);
                return;
            }
            var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
            activity.Intent = intent;
            activity.ResultTarget = requestCode >= 0 ? (caller, requestCode) : (null, -1);
            if (previous?.State == ActivityState.Resumed)
            {
                previous.PerformPause();
            }
            _activities.Add(activity);
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null && _activities.Contains(previous))
            {
                previous.PerformStop();
                if (previous.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true)
                {
                    Remove(previous, false);
                }
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Removes an activity now: pauses, stops and destroys it; the one below comes to the front (with its result) when it was in front.</summary>
        protected virtual void Remove(Activity activity, bool resumeBelow)
        {
            if (!_activities.Contains(activity))
            {
                return;
            }
            activity.IsFinishing = true;
            bool wasFront = activity == Current;
            if (activity.State == ActivityState.Resumed)
            {
                activity.PerformPause();
            }
            _activities.Remove(activity);
            var (caller, requestCode) = activity.ResultTarget;
            if (caller != null && _activities.Contains(caller))
            {
                caller.PerformActivityResult(requestCode, activity.ResultCode, activity.ResultData);
            }
            if (wasFront && resumeBelow && Current != null)
            {
                Bring(Current);
            }
            if (activity.State != ActivityState.Stopped)
            {
                activity.PerformStop();
            }
            activity.PerformDestroy();
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private void Bring(Activity activity)
        {
            if (activity.State == ActivityState.Stopped || activity.State == ActivityState.Created)
            {
                activity.PerformStart();
            }
            if (activity.State != ActivityState.Resumed)
            {
                activity.PerformResume();
            }
            Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
