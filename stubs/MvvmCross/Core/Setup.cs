// Replacement of MvvmCross core (not served by any registry): the platform-neutral part of setup
// (the Android setup derives from it).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Converters;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.Platform;
using MvvmCross.Platform.Plugins;

namespace MvvmCross.Core.Platform
{
    /// <summary>
    /// Start-up sequence, run once by <see cref="Initialize"/>: <see cref="InitializeIoC"/> (framework
    /// services), bootstrap actions (plugins), <see cref="CreateApp"/> and <c>Initialize</c> of the app,
    /// value converters from <see cref="ValueConverterAssemblies"/>, then <see cref="InitializeLastChance"/>.
    /// </summary>
    public abstract class MvxSetup
    {
        private readonly object _lock = new object();
        private bool _started;

        /// <summary>True once <see cref="Initialize"/> has completed.</summary>
        public bool IsInitialized { get; private set; }

        /// <summary>The application created by <see cref="CreateApp"/>.</summary>
        public IMvxApplication App { get; private set; }

        /// <summary>Assemblies scanned for value converters.</summary>
        protected virtual IEnumerable<Assembly> ValueConverterAssemblies => new[] { GetType().Assembly };

        /// <summary>Runs the start-up sequence once; later calls return at once.</summary>
        public void Initialize()
        {
            lock (_lock)
            {
                if (_started)
                {
                    return;
                }

                _started = true;
                try
                {
                    InitializeIoC();
                    PerformBootstrapActions();
                    App = CreateApp();
                    Mvx.RegisterSingleton<IMvxApplication>(App);
                    Mvx.RegisterSingleton<IMvxViewModelLocatorCollection>(App);
                    App.Initialize();
                    InitializeValueConverters();
                    InitializeLastChance();
                    IsInitialized = true;
                }
                catch
                {
                    _started = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Registers the framework services that are not registered yet: converter registry, plugin manager,
        /// view model loader, view dispatcher and (when <see cref="CreateMainThreadDispatcher"/> gives one)
        /// the main-thread dispatcher. Overrides call the base first.
        /// </summary>
        protected virtual void InitializeIoC()
        {
            var registry = new MvxValueConverterRegistry();
            RegisterIfMissing<IMvxValueConverterRegistry>(() => registry);
            RegisterIfMissing<IMvxValueConverterLookup>(() => registry);
            RegisterIfMissing<IMvxPluginManager>(() => new MvxPluginManager());
            RegisterIfMissing<IMvxViewModelLoader>(() => new MvxViewModelLoader());
            RegisterIfMissing(CreateViewDispatcher);
            var mainThreadDispatcher = CreateMainThreadDispatcher();
            if (mainThreadDispatcher != null)
            {
                RegisterIfMissing(() => mainThreadDispatcher);
            }
        }

        /// <summary>The UI-thread dispatcher of the platform; null leaves dispatching inline.</summary>
        protected virtual IMvxMainThreadDispatcher CreateMainThreadDispatcher() => null;

        /// <summary>The view dispatcher; the default hands requests to the registered presenter on the main thread.</summary>
        protected virtual IMvxViewDispatcher CreateViewDispatcher() => new MvxViewDispatcher();

        /// <summary>Assemblies scanned for <see cref="IMvxBootstrapAction"/> classes.</summary>
        protected virtual IEnumerable<Assembly> GetBootstrapOwningAssemblies() => new[] { GetType().Assembly };

        /// <summary>Creates the application (after <see cref="InitializeIoC"/>).</summary>
        protected abstract IMvxApplication CreateApp();

        /// <summary>Last step of setup, for platform work (presenter, bindings...).</summary>
        protected virtual void InitializeLastChance()
        {
            MvxTrace.Trace(MvxTraceLevel.Diagnostic, "Setup of {0} complete", GetType().Name);
        }

        /// <summary>Runs every bootstrap action found in <see cref="GetBootstrapOwningAssemblies"/>.</summary>
        protected virtual void PerformBootstrapActions()
        {
            var actionTypes = GetBootstrapOwningAssemblies().Distinct().SelectMany(a => a.GetTypes())
                .Where(t => typeof(IMvxBootstrapAction).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters
                            && t.GetConstructor(Type.EmptyTypes) != null)
                .OrderBy(t => t.FullName, StringComparer.Ordinal);
            foreach (var type in actionTypes)
            {
                ((IMvxBootstrapAction)Activator.CreateInstance(type)).Run();
            }
        }

        /// <summary>Registers the converters of <see cref="ValueConverterAssemblies"/>.</summary>
        protected virtual void InitializeValueConverters()
        {
            if (Mvx.Resolve<IMvxValueConverterRegistry>() is MvxValueConverterRegistry registry)
            {
                registry.AddOrOverwriteFrom(ValueConverterAssemblies);
            }
        }

        private static void RegisterIfMissing<T>(Func<T> create) where T : class
        {
            if (!Mvx.CanResolve<T>())
            {
                Mvx.RegisterSingleton(create());
            }
        }
    }
}
