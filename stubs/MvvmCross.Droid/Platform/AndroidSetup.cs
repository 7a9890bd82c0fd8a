// Replacement of MvvmCross's Android layer (not served by any registry): Android setup and its
// singleton, the Looper-based main-thread dispatcher, the current top activity (activity lifetime
// monitor), Android tasks and the WebBrowser plugin's Android half.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Binding.Droid.Target;
using MvvmCross.Core.Platform;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Droid.Platform;
using MvvmCross.Platform.Exceptions;
using MvvmCross.Platform.Plugins;
using MvvmCross.Plugins.WebBrowser;

namespace MvvmCross.Platform.Droid.Platform
{
    /// <summary>The activity in front (the last one created or resumed that is not destroyed).</summary>
    public interface IMvxAndroidCurrentTopActivity
    {
        /// <summary>The activity, or null when none is alive.</summary>
        Activity Activity { get; }
    }

    /// <summary>
    /// Follows every activity's lifecycle (registered with the Application by setup): keeps the live
    /// activities in creation order and the one in front.
    /// </summary>
    public class MvxAndroidLifetimeMonitor : Java.Lang.Object, Application.IActivityLifecycleCallbacks, IMvxAndroidCurrentTopActivity
    {
        private readonly List<Activity> _activities = new List<Activity>();
        private Activity _top;

        /// <inheritdoc/>
        public Activity Activity
        {
            get
            {
                lock (_activities)
                {
                    return _top;
                }
            }
        }

        /// <summary>The activities created and not yet destroyed, oldest first.</summary>
        public IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (_activities)
                {
                    return _activities.ToList();
                }
            }
        }

        /// <inheritdoc/>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState) => Front(activity);

        /// <inheritdoc/>
        public void OnActivityStarted(Activity activity) => Track(activity);

        /// <inheritdoc/>
        public void OnActivityResumed(Activity activity) => Front(activity);

        /// <inheritdoc/>
        public void OnActivityPaused(Activity activity) => Track(activity);

        /// <inheritdoc/>
        public void OnActivityStopped(Activity activity) => Track(activity);

        /// <inheritdoc/>
        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
        }

        /// <inheritdoc/>
        public void OnActivityDestroyed(Activity activity)
        {
            lock (_activities)
            {
                _activities.Remove(activity);
                if (_top == activity)
                {
                    _top = _activities.LastOrDefault(a => a.State == ActivityState.Resumed) ?? _activities.LastOrDefault();
                }
            }
        }

        private void Front(Activity activity)
        {
            lock (_activities)
            {
                Track(activity);
                _top = activity;
            }
        }

        private void Track(Activity activity)
        {
            lock (_activities)
            {
                if (!_activities.Contains(activity) && !activity.IsDestroyed)
                {
                    _activities.Add(activity);
                }
            }
        }
    }

    /// <summary>Base of services that start activities from the activity in front.</summary>
    public class MvxAndroidTask
    {
        /// <summary>
        /// Starts the intent from the activity in front, or from the application context (as a new
        /// task) when there is none. Intents for other apps end up in AndroidHost.ExternalIntents.
        /// </summary>
        protected void StartActivity(Intent intent)
        {
            var activity = Mvx.TryResolve<IMvxAndroidCurrentTopActivity>(out var top) ? top.Activity : null;
            if (activity != null && !activity.IsFinishing)
            {
                activity.StartActivity(intent);
                return;
            }

            intent.AddFlags(ActivityFlags.NewTask);
            Application.Context.StartActivity(intent);
        }
    }

    /// <summary>Main-thread dispatcher over the UI Looper: runs inline on the UI thread, else posts to the loop (in order).</summary>
    public class MvxAndroidMainThreadDispatcher : IMvxMainThreadDispatcher
    {
        /// <inheritdoc/>
        public bool RequestMainThreadAction(Action action, bool maskExceptions = true)
        {
            if (Looper.MainLooper.IsCurrentThread)
            {
                MvxMainThreadDispatcherHelper.Run(action, maskExceptions);
            }
            else
            {
                Looper.MainLooper.Post(() => MvxMainThreadDispatcherHelper.Run(action, maskExceptions));
            }

            return true;
        }
    }
}

namespace MvvmCross.Plugins.WebBrowser.Droid
{
    /// <summary>Android half of the WebBrowser plugin: opens the page with an ACTION_VIEW intent (the host records it).</summary>
    public class MvxWebBrowserTask : MvxAndroidTask, IMvxWebBrowserTask
    {
        /// <inheritdoc/>
        public void ShowWebPage(string url)
        {
            StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(url)));
        }
    }
}

namespace MvvmCross.Droid.Platform
{
    /// <summary>
    /// Android setup, run once (from the splash screen or <see cref="MvxAndroidSetupSingleton"/>):
    /// <see cref="InitializeIoC"/> (framework and Android services: Looper dispatcher, top-activity
    /// monitor, binding registry, views container, the WebBrowser task), plugin bootstrap actions,
    /// <see cref="MvxSetup.CreateApp"/> and the app's Initialize, value converters from
    /// <see cref="MvxSetup.ValueConverterAssemblies"/>, then the views container filled from
    /// <see cref="GetViewAssemblies"/> and <see cref="GetViewModelAssemblies"/>, <see cref="CreateViewPresenter"/>
    /// and <see cref="FillTargetFactories"/>.
    /// </summary>
    public abstract class MvxAndroidSetup : MvxSetup
    {
        /// <summary>Creates the setup for the application context.</summary>
        protected MvxAndroidSetup(Context applicationContext)
        {
            ApplicationContext = applicationContext;
        }

        /// <summary>The application context.</summary>
        public Context ApplicationContext { get; }

        /// <summary>Registers the framework services, then the Android ones (overrides call the base first).</summary>
        protected override void InitializeIoC()
        {
            base.InitializeIoC();
            var monitor = new MvxAndroidLifetimeMonitor();
            (ApplicationContext?.ApplicationContext as Application)?.RegisterActivityLifecycleCallbacks(monitor);
            Mvx.RegisterSingleton(monitor);
            Mvx.RegisterSingleton<IMvxAndroidCurrentTopActivity>(monitor);
            var registry = new MvxTargetBindingFactoryRegistry();
            Mvx.RegisterSingleton<IMvxTargetBindingFactoryRegistry>(registry);
            Mvx.RegisterSingleton<IMvxTargetBindingFactory>(registry);
            Mvx.RegisterSingleton(new MvxAndroidViewsContainer());
            Mvx.Resolve<IMvxPluginManager>().AddPlatformAdaptation<MvvmCross.Plugins.WebBrowser.PluginLoader>(
                () => Mvx.RegisterSingleton<IMvxWebBrowserTask>(new MvvmCross.Plugins.WebBrowser.Droid.MvxWebBrowserTask()));
        }

        /// <summary>The UI Looper dispatcher.</summary>
        protected override IMvxMainThreadDispatcher CreateMainThreadDispatcher() => new MvxAndroidMainThreadDispatcher();

        /// <summary>Assemblies holding the view models (the types named in view requests are looked up there); default: the setup's.</summary>
        protected virtual IEnumerable<Assembly> GetViewModelAssemblies() => new[] { GetType().Assembly };

        /// <summary>Assemblies scanned for activities (each shows the view model its Mvx base names); default: the setup's.</summary>
        protected virtual IEnumerable<Assembly> GetViewAssemblies() => new[] { GetType().Assembly };

        /// <summary>The presenter; the default starts activities.</summary>
        protected virtual IMvxAndroidViewPresenter CreateViewPresenter() => new MvxAndroidViewPresenter();

        /// <summary>Adds target binding factories; the base adds the Android defaults (call it after your own).</summary>
        protected virtual void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            MvxAndroidTargetBindings.FillDefaults(registry);
        }

        /// <summary>Fills the views container, creates and registers the presenter (keeping an IMvxViewPresenter already registered) and the binding factories.</summary>
        protected override void InitializeLastChance()
        {
            Mvx.Resolve<MvxAndroidViewsContainer>().Add(GetViewAssemblies(), GetViewModelAssemblies());
            var presenter = CreateViewPresenter();
            Mvx.RegisterSingleton(presenter);
            if (!Mvx.CanResolve<IMvxViewPresenter>())
            {
                Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            }

            FillTargetFactories(Mvx.Resolve<IMvxTargetBindingFactoryRegistry>());
            base.InitializeLastChance();
        }
    }

    /// <summary>The one setup of the process: found by convention and run once.</summary>
    public class MvxAndroidSetupSingleton
    {
        private static readonly object Lock = new object();
        private static MvxAndroidSetupSingleton _instance;

        private MvxAndroidSetupSingleton(MvxAndroidSetup setup)
        {
            Setup = setup;
        }

        /// <summary>The setup.</summary>
        public MvxAndroidSetup Setup { get; }

        /// <summary>
        /// Returns the singleton, creating it on first call with the app's setup: the concrete
        /// <see cref="MvxAndroidSetup"/> subclass with a (Context) constructor, looked for in the
        /// application's assembly, then in the other loaded assemblies.
        /// </summary>
        public static MvxAndroidSetupSingleton EnsureSingletonAvailable(Context applicationContext)
        {
            lock (Lock)
            {
                if (_instance == null)
                {
                    var setupType = FindSetupType(applicationContext?.ApplicationContext?.GetType().Assembly)
                        ?? throw new MvxException("No concrete MvxAndroidSetup subclass with a (Context) constructor was found");
                    var setup = (MvxAndroidSetup)Activator.CreateInstance(setupType, applicationContext?.ApplicationContext ?? applicationContext);
                    _instance = new MvxAndroidSetupSingleton(setup);
                }

                return _instance;
            }
        }

        /// <summary>Runs the setup now unless it has run (synchronous; waits for a run in progress).</summary>
        public void EnsureInitialized()
        {
            Setup.Initialize();
        }

        private static Type FindSetupType(Assembly appAssembly)
        {
            bool IsSetup(Type t) => typeof(MvxAndroidSetup).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(new[] { typeof(Context) }) != null;
            var assemblies = new[] { appAssembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Where(a => a != null && !a.IsDynamic).Distinct();
            foreach (var assembly in assemblies)
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException exception)
                {
                    types = exception.Types.Where(t => t != null).ToArray();
                }

                var found = types.FirstOrDefault(IsSetup);
                if (found != null)
                {
                    return found;
                }
            }

            return null;
        }
    }
}
