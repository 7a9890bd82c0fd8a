// Replacement of MvvmCross core (not served by any registry): plugin loading, bootstrap actions and
// the core halves of the Color, Json, Messenger, Visibility and WebBrowser plugins.
using System;
using System.Collections.Generic;
using System.Globalization;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;
using MvvmCross.Platform.UI;

namespace MvvmCross.Platform.Plugins
{
    /// <summary>Loads a plugin's services.</summary>
    public interface IMvxPluginLoader
    {
        /// <summary>Registers what the plugin provides (safe to call more than once).</summary>
        void EnsureLoaded();
    }

    /// <summary>Loads plugins once each and runs their platform halves.</summary>
    public interface IMvxPluginManager
    {
        /// <summary>Runs the loader of <typeparamref name="TLoader"/> once.</summary>
        void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader, new();

        /// <summary>
        /// Adds the platform half of a plugin (e.g. the Android web browser task); it runs when the
        /// plugin loads, or at once when it is already loaded.
        /// </summary>
        void AddPlatformAdaptation<TLoader>(Action load) where TLoader : IMvxPluginLoader;

        /// <summary>Runs the platform half of a plugin once, if one was added.</summary>
        void EnsurePlatformAdaptationLoaded<TLoader>() where TLoader : IMvxPluginLoader;
    }

    /// <summary>Default <see cref="IMvxPluginManager"/>, registered in IoC on first use.</summary>
    public class MvxPluginManager : IMvxPluginManager
    {
        private static readonly object CurrentLock = new object();
        private readonly object _lock = new object();
        private readonly HashSet<Type> _loaded = new HashSet<Type>();
        private readonly HashSet<Type> _adaptationsRun = new HashSet<Type>();
        private readonly Dictionary<Type, Action> _adaptations = new Dictionary<Type, Action>();

        /// <summary>The registered manager; one is created and registered when there is none.</summary>
        public static IMvxPluginManager Current
        {
            get
            {
                lock (CurrentLock)
                {
                    if (!Mvx.TryResolve<IMvxPluginManager>(out var manager))
                    {
                        manager = new MvxPluginManager();
                        Mvx.RegisterSingleton(manager);
                    }

                    return manager;
                }
            }
        }

        /// <inheritdoc/>
        public void EnsurePluginLoaded<TLoader>() where TLoader : IMvxPluginLoader, new()
        {
            lock (_lock)
            {
                if (!_loaded.Add(typeof(TLoader)))
                {
                    return;
                }
            }

            new TLoader().EnsureLoaded();
        }

        /// <inheritdoc/>
        public void AddPlatformAdaptation<TLoader>(Action load) where TLoader : IMvxPluginLoader
        {
            bool runNow;
            lock (_lock)
            {
                _adaptations[typeof(TLoader)] = load ?? throw new ArgumentNullException(nameof(load));
                runNow = _loaded.Contains(typeof(TLoader)) && _adaptationsRun.Add(typeof(TLoader));
            }

            if (runNow)
            {
                load();
            }
        }

        /// <inheritdoc/>
        public void EnsurePlatformAdaptationLoaded<TLoader>() where TLoader : IMvxPluginLoader
        {
            Action load;
            lock (_lock)
            {
                _loaded.Add(typeof(TLoader));
                if (!_adaptations.TryGetValue(typeof(TLoader), out load) || !_adaptationsRun.Add(typeof(TLoader)))
                {
                    return;
                }
            }

            load();
        }
    }

    /// <summary>Bootstrap action that loads the plugin <typeparamref name="TPlugin"/> (setup runs it at start-up).</summary>
    public class MvxPluginBootstrapAction<TPlugin> : IMvxBootstrapAction where TPlugin : IMvxPluginLoader, new()
    {
        /// <inheritdoc/>
        public virtual void Run()
        {
            MvxPluginManager.Current.EnsurePluginLoaded<TPlugin>();
        }
    }
}

namespace MvvmCross.Plugins.Messenger
{
    /// <summary>Messenger plugin: registers <see cref="MvxMessengerHub"/> as the <see cref="IMvxMessenger"/> singleton unless one is registered.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// <inheritdoc/>
        public void EnsureLoaded()
        {
            if (!Mvx.CanResolve<IMvxMessenger>())
            {
                Mvx.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
            }

            MvxPluginManager.Current.EnsurePlatformAdaptationLoaded<PluginLoader>();
        }
    }
}

namespace MvvmCross.Plugins.WebBrowser
{
    /// <summary>Opens web pages (implemented by the platform half of the plugin).</summary>
    public interface IMvxWebBrowserTask
    {
        /// <summary>Shows the page in the browser.</summary>
        void ShowWebPage(string url);
    }

    /// <summary>WebBrowser plugin: the platform half registers <see cref="IMvxWebBrowserTask"/>.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// <inheritdoc/>
        public void EnsureLoaded()
        {
            MvxPluginManager.Current.EnsurePlatformAdaptationLoaded<PluginLoader>();
            if (!Mvx.CanResolve<IMvxWebBrowserTask>())
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "WebBrowser plugin loaded but no platform IMvxWebBrowserTask is registered");
            }
        }
    }
}

namespace MvvmCross.Plugins.Json
{
    /// <summary>Json plugin: nothing in the core; loads the platform half if one was added.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// <inheritdoc/>
        public void EnsureLoaded()
        {
            MvxPluginManager.Current.EnsurePlatformAdaptationLoaded<PluginLoader>();
        }
    }
}

namespace MvvmCross.Plugins.Color
{
    /// <summary>Color plugin: colour converters are native, so it loads the platform half if one was added.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// <inheritdoc/>
        public void EnsureLoaded()
        {
            MvxPluginManager.Current.EnsurePlatformAdaptationLoaded<PluginLoader>();
        }
    }
}

namespace MvvmCross.Plugins.Visibility
{
    /// <summary>Visibility plugin: registers the "Visibility" and "InvertedVisibility" converters.</summary>
    public class PluginLoader : IMvxPluginLoader
    {
        /// <inheritdoc/>
        public void EnsureLoaded()
        {
            if (Mvx.TryResolve<IMvxValueConverterRegistry>(out var registry))
            {
                registry.AddOrOverwrite("Visibility", new MvxVisibilityValueConverter());
                registry.AddOrOverwrite("InvertedVisibility", new MvxInvertedVisibilityValueConverter());
            }
            else
            {
                MvxTrace.Trace(MvxTraceLevel.Warning, "Visibility plugin: no converter registry registered");
            }

            MvxPluginManager.Current.EnsurePlatformAdaptationLoaded<PluginLoader>();
        }
    }

    /// <summary>Truthy value (true, non-zero, non-empty string, other non-null) to Visible, else Collapsed; back: Visible to true.</summary>
    public class MvxVisibilityValueConverter : IMvxValueConverter
    {
        /// <inheritdoc/>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsTrue(value) != Inverted ? MvxVisibility.Visible : MvxVisibility.Collapsed;
        }

        /// <inheritdoc/>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value is MvxVisibility visibility && visibility == MvxVisibility.Visible) != Inverted;
        }

        /// <summary>True when truthy values give Collapsed.</summary>
        protected virtual bool Inverted => false;

        /// <summary>Whether a bound value counts as true.</summary>
        protected static bool IsTrue(object value)
        {
            switch (value)
            {
                case null:
                    return false;
                case bool flag:
                    return flag;
                case string text:
                    return text.Length > 0;
                case IConvertible number when !(value is char) && !(value is DateTime) && !(value is Enum):
                    return number.ToDouble(CultureInfo.InvariantCulture) != 0;
                default:
                    return true;
            }
        }
    }

    /// <summary>Truthy value to Collapsed, else Visible.</summary>
    public class MvxInvertedVisibilityValueConverter : MvxVisibilityValueConverter
    {
        /// <inheritdoc/>
        protected override bool Inverted => true;
    }
}
