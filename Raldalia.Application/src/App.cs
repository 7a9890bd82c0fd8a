/*
 * Boots the application for MvvmCross: the constructor wires every service and event-bus handler
 * first, then Initialize sets StartupNavigationWorkflow as the app start and, on a background
 * task, waits five seconds before raising the app-started analytics event and starting background
 * services. Services come from the Mvx container that DependencyRegister fills, so
 * RegisterDependencies must finish before any Mvx.Resolve here. The delayed step also requests a
 * token refresh and resets config when a user is already signed in.
 */
using System;
using System.Threading.Tasks;
using Akavache;
using Teltetec.Core.Domain.Account.DomainEvents;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.DomainEvents;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.SearchBrowse;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Authentication.AuthHeader;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Exceptions;
using Teltetec.Core.Infrastructure.Logging;
using Teltetec.Core.Infrastructure.Strings;
using Teltetec.Core.Infrastructure.Utilities.Extensions;
using Raldalia.Application.DomainEventHandlers;
using Raldalia.Application.Services;
using Raldalia.Application.Services.Views;
using Raldalia.Application.ViewModels;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using EventBus = Teltetec.Core.Infrastructure.EventBus;

namespace Raldalia.Application
{
    public class App : MvxApplication
    {
        public App()
        {
            // Runs in the constructor, before Initialize, so the container and the event bus are
            // ready when the start workflow and the base initialisation resolve services.
            RegisterDependencies();
        }

        public override void Initialize()
        {
            RegisterAppStart(new StartupNavigationWorkflow());

            base.Initialize();
            
            // Not awaited, so Initialize returns at once and the delayed work runs on a
            // thread-pool thread five seconds later.
            Task.Run(async () =>
                     {
                         await Task.Delay(TimeSpan.FromSeconds(NumberSecondsBeforeDelayInitialisation));
                         DoDelayedInitialisation();
                     });
        }

        protected override IMvxViewModelLocator CreateDefaultViewModelLocator()
        {
            return new CustomViewModelLocator();
        }

        private static void RegisterDependencies()
        {
            DependencyRegister.Register();

            // Needed to override the default application name to workaround Akavache.Sqlite3 bug
            // https://github.com/akavache/Akavache/issues/1213
            BlobCache.ApplicationName = "Raldalia";

            // Sets the log writer before Logger is registered as a bus listener below; it is an
            // in-memory writer at Info level whose per-line callback does nothing.
            Logger.Instance.SetLogWriter(new InMemoryLogWriter(LogLevel.Info, (line) => { }));
            
            // Resolved after DependencyRegister.Register, which already resolves IStringLoader
            // itself, so the loader must be registered before this class is constructed.
            Core.Domain.Strings.Translation.StringLoader = Mvx.Resolve<IStringLoader>();

            EventBus.EventBus.RegisterEventListener(Logger.Instance);
            EventBus.EventBus.RegisterEventListener<Teltetec.Core.Infrastructure.Analytics.AnalyticsEventListener>();
            // One event type can have several handlers: UserSignedOutEvent alone gets four here,
            // and ClearCacheHandler is registered for three different events.
            EventBus.EventBus.RegisterEventHandler<ConfigChangeHandler, UserSignedInEvent>();
            EventBus.EventBus.RegisterEventHandler<ForceSignOutIfTokenRefreshFailsHandler, TokenCouldNotBeRefreshedEvent>();
            EventBus.EventBus.RegisterEventHandler<ShowSignInIfUserSignedOutHandler, UserSignedOutEvent>();
            EventBus.EventBus.RegisterEventHandler<RefreshConfigIfUserSignedOutHandler, UserSignedOutEvent>();
            // The cache is cleared on every sign-in (of the user or to a service) and sign-out, so
            // no cached data carries over between accounts.
            EventBus.EventBus.RegisterEventHandler<ClearCacheHandler, UserSignedInEvent>();
            EventBus.EventBus.RegisterEventHandler<ClearCacheHandler, UserSignedOutEvent>();
            EventBus.EventBus.RegisterEventHandler<ClearCacheHandler, ServiceSignedInEvent>();
            EventBus.EventBus.RegisterEventHandler<AudioDeviceFocusHandler, AudioDeviceFocusEvent>();
            EventBus.EventBus.RegisterEventHandler<SignOutFederatedLoginProvidersHandler, UserSignedOutEvent>();
            EventBus.EventBus.RegisterEventHandler<ClearCacheAndConfigOnLanguageChangeHandler, UserLanguageChangedEvent>();

            Mvx.Resolve<IAudioDeviceFilter>().OnlyRaldalia();
            EventBus.EventBus.Ignore<ApiResponseReceivedEvent>();            
        }

        private async void DoDelayedInitialisation()
        {
            EventBus.EventBus.Raise(new AppStartedEvent());

            // IgnoreResult drops the returned tasks, so stored-exception logging and the ITasty
            // fetch run without being awaited and do not hold up the sign-in check below.
            Mvx.Resolve<IExceptionCatcher>().LogStoredExceptions().IgnoreResult();
            Mvx.Resolve<ITasty>().Get(false).IgnoreResult();
            Mvx.Resolve<IFirmwareUpdateService>().Initialise();

            // Only for a signed-in user: the token refresh is requested without awaiting, then the
            // app config reset is awaited.
            if (await Mvx.Resolve<IUserAccount>().IsSignedIn())
            {
                Mvx.Resolve<IApi>().RequestTokenRefresh();

                await Mvx.Resolve<IConfigManager>().ResetAppConfig();
            }
        }

        private class AppStartedEvent : DomainEvent
        {
            public override bool IsAnalyticsEvent
            {
                get { return true; }
            }

            public override string CreateLogMessage()
            {
                return "Sending app started event";
            }

            public override void PopulateAnalyticsEvent(ref Teltetec.Core.Infrastructure.Analytics.AnalyticsEvent analyticsEvent)
            {
                analyticsEvent.SetEventType(Teltetec.Core.Infrastructure.Analytics.SchemaTypes.AnalyticsEventType.AppStarted);
                // Uses the elapsed milliseconds on the ColdLaunch timer as the event's timing.
                analyticsEvent.Timing = Timer.GetElapsedMilliseconds(TimerKey.ColdLaunch);
            }
        }

        /// <summary>
        /// Delay in seconds between Initialize and DoDelayedInitialisation.
        /// </summary>
        private const int NumberSecondsBeforeDelayInitialisation = 5;
    }
}
