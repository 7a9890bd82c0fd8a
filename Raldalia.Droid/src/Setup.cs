/*
 * Configures MvvmCross for the Android app. It lists the assemblies searched for value converters
 * and view models, and registers Android implementations of shared service interfaces. It also
 * builds the application object and the view presenter, and adds custom binding names for layouts.
 * MvvmCross calls these overrides during its setup. Most services are registered to be built anew
 * on each resolve, while a few are lazy singletons created on first use and then shared.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Teltetec.ApplicationHelpers.Converters;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Media;
using Teltetec.Core.Infrastructure.Strings;
using Teltetec.Core.Infrastructure.Utilities;
using Teltetec.DroidHelpers;
using Teltetec.DroidHelpers.PlatformSpecific;
using Teltetec.DroidHelpers.Support;
using Raldalia.Application.Services;
using Raldalia.Core.Domain.About;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Droid.Bindings;
using Raldalia.Droid.Environment;
using Raldalia.Droid.PlatformSpecific;
using Raldalia.Droid.Views;
using MvvmCross.Binding.Bindings.Target;
using MvvmCross.Binding.Bindings.Target.Construction;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Droid.Platform;
using MvvmCross.Droid.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;

namespace Raldalia.Droid
{
    public class Setup : MvxAndroidSetup
    {
        public Setup(Context applicationContext) : base(applicationContext)
        {
        }

        /// <summary>
        /// MvvmCross finds value converters by scanning these assemblies, so a converter placed in
        /// another assembly needs that assembly added here.
        /// </summary>
        protected override IEnumerable<Assembly> ValueConverterAssemblies => new Assembly[]
        {
            typeof(Raldalia.Application.App).Assembly,
            typeof(Setup).Assembly,
            typeof(BooleanToVisibilityConverter).Assembly,
            typeof(Raldalia.Application.Converters.TrackToAlbumSubtitleConverter).Assembly
        };

        protected override void InitializeIoC()
        {
            base.InitializeIoC();

            ImageTransformationCache.SetAssemblyName("Raldalia.Droid");

            // The global exception handler is installed before any service registration in this
            // method.
            AndroidExceptionHandler.RegisterForExceptions();
            // The service sign-in screen's layout, toolbar, progress view (none), back icon and web view.
            ServiceAuthenticator.SetResourceIds(
                Resource.Layout.layout_auth,
                Resource.Id.toolbar, 0, Resource.Drawable.ic_arrow_back_24dp, Resource.Id.webview);
            // The factory builds a new AndroidClientInformation, with the app's name, on every
            // resolve.
            Mvx.RegisterType<IClientInformation>(() => new AndroidClientInformation("Raldalia"));
            Mvx.RegisterType<IApiConstants, ApiConstants>();
            Mvx.RegisterType<IServiceAuthenticator, ServiceAuthenticator>();
            Mvx.RegisterType<IHttpClientFactory, AndroidHttpClientFactory>();
            Mvx.RegisterType<IDeviceInformation, AndroidDeviceInformation>();
            Mvx.RegisterType<IProfileImageGenerator, AndroidProfileImageGenerator>();
            // Registers WifiDiscoveryService under each interface it implements, as one instance
            // created on first resolve and then shared.
            new[] { typeof(WifiDiscoveryService) }.AsInterfaces().RegisterAsLazySingleton();
            Mvx.RegisterType<IDialog, AndroidDialog>();
            // One AndroidStringLoader is created on first use and reads strings through the
            // generated Resource.String type.
            Mvx.LazyConstructAndRegisterSingleton<IStringLoader>(() => new AndroidStringLoader(typeof(Resource.String)));
            Mvx.RegisterType<IPhotoProvider, AndroidPhotoProvider>();
            Mvx.RegisterType<IAppLauncher, AndroidAppLauncher>();
            Mvx.RegisterType<ILoginUIFactory, AndroidLoginUIFactory>();
            Mvx.RegisterType<IImageDownloader, AndroidImageDownloader>();
            Mvx.RegisterType<ILicenseTextLawyer, AndroidLicenceTextLawyer>();
            Mvx.LazyConstructAndRegisterSingleton<IMobileCountryMapping, MobileCountryMapping>();
        }

        protected override IMvxApplication CreateApp()
        {
            // Starts the startup timer when MvvmCross asks for the application object, before App
            // is constructed.
            Timer.StartTimer(TimerKey.AndroidApplicationStart);

            return new Raldalia.Application.App();
        }

        protected override IEnumerable<Assembly> GetViewModelAssemblies()
        {
            // Only the assembly containing HomeViewModel is searched for view models.
            return new List<Assembly> { typeof(Raldalia.Application.ViewModels.HomeViewModel).Assembly };
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            // Built through the container so its constructor dependencies are injected. It is then
            // registered as the IMvxViewPresenter singleton, so anything resolving that interface
            // gets this same instance.
            var presenter = Mvx.IocConstruct<RaldaliaViewPresenter>();
            Mvx.RegisterSingleton<IMvxViewPresenter>(presenter);
            return presenter;
        }

        protected override void FillTargetFactories(IMvxTargetBindingFactoryRegistry registry)
        {
            // Each factory ties a binding name used in layouts to a target view type, and its
            // lambda creates a new binding object for each bound view.
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>(RecyclerSafeTextBinding.BindingName, v => new RecyclerSafeTextBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>(GenreCircleSizeBinding.BindingName, v => new GenreCircleSizeBinding(v) ));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>(GenreCircleFontSizeBinding.BindingName, v => new GenreCircleFontSizeBinding(v) ));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>(BounceSelectBinding.BindingName, v => new BounceSelectBinding(v, 0.1f, 500)));
            registry.RegisterFactory(new MvxCustomBindingFactory<View>(BackgroundDrawableBinding.BindingName, v => new BackgroundDrawableBinding(v)));
            // The name here is a literal string, not a BindingName property on the binding class.
            registry.RegisterFactory(new MvxCustomBindingFactory<View>("FadeVisibility", v => new FadeVisibilityBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Raldalia.Droid.Controls.XYSlider>(XYSliderXValueBinding.BindingName, v => new XYSliderXValueBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<Raldalia.Droid.Controls.XYSlider>(XYSliderYValueBinding.BindingName, v => new XYSliderYValueBinding(v)));
            registry.RegisterFactory(new MvxCustomBindingFactory<TextView>(LinkTextBinding.BindingName, v => new LinkTextBinding(v)));
            // The custom factories are registered before the base set is filled.
            base.FillTargetFactories(registry);
        }
    }
}
