// Plain stand-in for Android's Activity: a window with content, lifecycle calls made by the host (the Android host cannot run here).
using System;
using Android.Content;
using Android.OS;
using Android.Views;

namespace Android.App
{
    /// <summary>Where an activity is in its lifecycle.</summary>
    public enum ActivityState
    {
        Initialized, Created, Started, Resumed, Paused, Stopped, Destroyed
    }

    /// <summary>
    /// A screen. The host (<see cref="AndroidHost.Host"/>) makes it and drives its lifecycle through the public Perform* methods,
    /// which call the protected On* overrides, the application's lifecycle callbacks and (in FragmentActivity) the fragments.
    /// </summary>
    public class Activity : ContextWrapper
    {
        private LayoutInflater _inflater;

        /// <summary>Creates the activity and its window.</summary>
        public Activity() : base(Application.Context) { Window = new Window(this); }

        /// <summary>The intent that started it.</summary>
        public Intent Intent { get; set; }
        /// <summary>The window.</summary>
        public Window Window { get; }
        /// <summary>The window manager.</summary>
        public IWindowManager WindowManager => WindowManagerImpl.Instance;
        /// <summary>The application.</summary>
        public Application Application => Application.Instance;
        /// <summary>The focused view.</summary>
        public View CurrentFocus => Window.Decor.Focused;
        /// <summary>The inflater of this activity.</summary>
        public LayoutInflater LayoutInflater => _inflater ?? (_inflater = LayoutInflater.From(this));
        /// <summary>The lifecycle state.</summary>
        public ActivityState State { get; private set; }
        /// <summary>Whether Finish was called.</summary>
        public bool IsFinishing { get; internal set; }
        /// <summary>Whether OnDestroy ran.</summary>
        public bool IsDestroyed => State == ActivityState.Destroyed;
        /// <summary>The result set for the caller.</summary>
        public Result ResultCode { get; private set; } = Result.Canceled;
        /// <summary>The result data set for the caller.</summary>
        public Intent ResultData { get; private set; }
        /// <summary>The transition animations last asked for (enter, exit).</summary>
        public (int Enter, int Exit) PendingTransition { get; private set; }
        internal (Activity Caller, int RequestCode) ResultTarget { get; set; }

        /// <summary>Inflates a layout into the content frame.</summary>
        public virtual void SetContentView(int layoutResID)
        {
            Window.Decor.Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Window.Decor.Content, true);
        }

        /// <summary>Puts a view in the content frame.</summary>
        public virtual void SetContentView(View view)
        {
            Window.Decor.Content.RemoveAllViews();
            Window.Decor.Content.AddView(view, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        /// <summary>Finds a view of the window by id; null when absent.</summary>
        public View FindViewById(int id) => Window.DecorView.FindViewById(id);
        /// <summary>Finds a view of the window by id, cast to T; null when absent.</summary>
        public T FindViewById<T>(int id) where T : View => (T)FindViewById(id);

        /// <summary>Runs the action now on the UI thread, else posts it to the UI loop.</summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                action();
            }
            else
            {
                Looper.MainLooper.Post(action);
            }
        }

        /// <summary>Starts an activity through the host.</summary>
        public override void StartActivity(Intent intent) => AndroidHost.Host.StartActivity(this, intent, -1);
        /// <summary>Starts an activity whose result comes back to OnActivityResult.</summary>
        public virtual void StartActivityForResult(Intent intent, int requestCode) => AndroidHost.Host.StartActivity(this, intent, requestCode);
        /// <summary>Asks the host to close this activity.</summary>
        public virtual void Finish() { IsFinishing = true; AndroidHost.Host.Finish(this); }
        /// <summary>Sets the result for the caller.</summary>
        public void SetResult(Result resultCode) => SetResult(resultCode, null);
        /// <summary>Sets the result and data for the caller.</summary>
        public void SetResult(Result resultCode, Intent data) { ResultCode = resultCode; ResultData = data; }
        /// <summary>Records the transition animations (not played).</summary>
        public void OverridePendingTransition(int enterAnim, int exitAnim) => PendingTransition = (enterAnim, exitAnim);

        /// <summary>Back: finishes the activity.</summary>
        public virtual void OnBackPressed() => Finish();
        /// <summary>Dispatches a touch to the window.</summary>
        public virtual bool DispatchTouchEvent(MotionEvent ev) => Window.DecorView.DispatchTouchEvent(ev) || OnTouchEvent(ev);
        /// <summary>A touch no view took.</summary>
        public virtual bool OnTouchEvent(MotionEvent e) => false;

        /// <summary>Dispatches a key to the focused view; an unhandled Back key calls OnBackPressed.</summary>
        public virtual bool DispatchKeyEvent(KeyEvent e)
        {
            if (CurrentFocus?.DispatchKeyEvent(e) == true)
            {
                return true;
            }
            if (e.KeyCode == Keycode.Back && e.Action == KeyEventActions.Up)
            {
                OnBackPressed();
                return true;
            }
            return false;
        }

        /// <summary>Called when created.</summary>
        protected virtual void OnCreate(Bundle savedInstanceState) { }
        /// <summary>Called when becoming visible.</summary>
        protected virtual void OnStart() { }
        /// <summary>Called before OnStart when coming back.</summary>
        protected virtual void OnRestart() { }
        /// <summary>Called when coming to the front.</summary>
        protected virtual void OnResume() { }
        /// <summary>Called when leaving the front.</summary>
        protected virtual void OnPause() { }
        /// <summary>Called when no longer visible.</summary>
        protected virtual void OnStop() { }
        /// <summary>Called when destroyed.</summary>
        protected virtual void OnDestroy() { }
        /// <summary>Called to save state before stopping.</summary>
        protected virtual void OnSaveInstanceState(Bundle outState) { }
        /// <summary>Called when restarted with a new intent (single-top/task, clear-top).</summary>
        protected virtual void OnNewIntent(Intent intent) { }
        /// <summary>Called with the result of an activity started for a result.</summary>
        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        /// <summary>Host: runs OnCreate.</summary>
        public void PerformCreate(Bundle savedInstanceState)
        {
            OnCreate(savedInstanceState);
            Move(ActivityState.Created);
            Application.Dispatch(c => c.OnActivityCreated(this, savedInstanceState));
        }

        /// <summary>Host: runs OnRestart (when stopped) and OnStart.</summary>
        public void PerformStart()
        {
            if (State == ActivityState.Stopped)
            {
                OnRestart();
            }
            OnStart();
            Move(ActivityState.Started);
            Application.Dispatch(c => c.OnActivityStarted(this));
        }

        /// <summary>Host: runs OnResume, then attaches and lays out the window.</summary>
        public void PerformResume()
        {
            OnResume();
            Move(ActivityState.Resumed);
            Application.Dispatch(c => c.OnActivityResumed(this));
            if (!Window.Decor.IsAttachedToWindow)
            {
                Window.Decor.Attach();
            }
            Window.Decor.ScheduleLayout();
        }

        /// <summary>Host: runs OnPause.</summary>
        public void PerformPause()
        {
            Move(ActivityState.Paused);
            OnPause();
            Application.Dispatch(c => c.OnActivityPaused(this));
        }

        /// <summary>Host: saves state, then runs OnStop.</summary>
        public Bundle PerformStop()
        {
            var state = new Bundle();
            if (!IsFinishing)
            {
                OnSaveInstanceState(state);
                Application.Dispatch(c => c.OnActivitySaveInstanceState(this, state));
            }
            Move(ActivityState.Stopped);
            OnStop();
            Application.Dispatch(c => c.OnActivityStopped(this));
            return state;
        }

        /// <summary>Host: runs OnDestroy and detaches the window.</summary>
        public void PerformDestroy()
        {
            Move(ActivityState.Destroyed);
            OnDestroy();
            Window.Decor.Detach();
            Application.Dispatch(c => c.OnActivityDestroyed(this));
        }

        /// <summary>Host: delivers a new intent.</summary>
        public void PerformNewIntent(Intent intent)
        {
            Intent = intent;
            OnNewIntent(intent);
        }

        /// <summary>Host: delivers an activity result.</summary>
        public void PerformActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);

        /// <summary>Moves the state; FragmentActivity also moves its fragments.</summary>
        internal virtual void Move(ActivityState state) => State = state;
    }
}
