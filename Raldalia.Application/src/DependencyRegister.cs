/*
 * Fills the MvvmCross container with the app's services; App calls it once from its constructor.
 * Two lifetimes are used: RegisterType builds a new instance on each resolve, while
 * LazyConstructAndRegisterSingleton and RegisterAsLazySingleton create one shared instance on
 * first resolve, so services such as the account, config manager, audio device manager and player
 * are shared across the app. Order mostly does not matter because nothing is built until resolved,
 * but the last line resolves IStringLoader immediately, so that must be registered before Register
 * runs.
 */
using System.ComponentModel;
using System.Linq;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Domain.DeltaModule.Droid.Model.Messaging;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Domain.SearchBrowse;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Analytics;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Authentication.AuthHeader;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Exceptions;
using Teltetec.Core.Infrastructure.Logging.SendLogs;
using Teltetec.Core.Infrastructure.Strings;
using Teltetec.Core.Infrastructure.Utilities.Time;
using Teltetec.ApplicationHelpers.Threading;
using Raldalia.Application.Services;
using Raldalia.Application.Services.Views;
using Raldalia.Application.ViewModels;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Ftu.Model.FtuStages;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Core.Domain.Player.Model;
using Raldalia.Core.Domain.Presets.Model;
using Raldalia.Core.Domain.Support.Model;
using Raldalia.Core.Domain.Views.Model;
using MvvmCross.Platform;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Messenger;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using IFederatedLoginFlow = Teltetec.Core.Domain.Account.Model.FederatedLogin.IFederatedLoginFlow;
using FederatedLoginFlow = Teltetec.Core.Domain.Account.Model.FederatedLogin.FederatedLoginFlow;
using Raldalia.Core.Domain.Details.Model;

namespace Raldalia.Application
{
    public static class DependencyRegister
    {
        public static void Register()
        {
            // The factory runs on every resolve, so each IStartupWorkflow gets its six
            // dependencies from the container at that moment; they may be registered later in this
            // method.
            Mvx.RegisterType<IStartupWorkflow>(() => new StartupNavigationWorkflow(
                Mvx.Resolve<IUserAccount>(),
                Mvx.Resolve<IFtuState>(),
                Mvx.Resolve<IConfigManager>(),
                Mvx.Resolve<IPlayabilityService>(),
                Mvx.Resolve<IAudioDeviceManager>(),
                Mvx.Resolve<IFtuInProgressStatusRepository>()));

            // Transient registrations: each resolve builds a fresh instance, so two consumers
            // never receive the same object.
            Mvx.RegisterType<IExceptionCatcher, ExceptionCatcher>();
            Mvx.RegisterType<IUserCredentialsRepository, UserCredentialsRepository>();

            Mvx.RegisterType<IAuthFactory, AuthFactory>();
            Mvx.RegisterType<IApiRequestFactory, ApiRequestFactory>();
            Mvx.RegisterType<IApi, Api>();
            Mvx.RegisterType<ICacheManager, CacheManager>();
            Mvx.RegisterType<ICooldownTimer, CooldownTimer>();
            Mvx.LazyConstructAndRegisterSingleton<IAnalyticsBatcher, AnalyticsBatcher>();
            Mvx.RegisterType<INetworkInformation, NetworkInformation>();
            Mvx.LazyConstructAndRegisterSingleton<IServerTimeRepository, ServerTimeRepository>();
            // One ConfigManager is shared, so the instance App resolves to reset config is the
            // same one every other consumer receives; its ConfigRepository is transient.
            Mvx.LazyConstructAndRegisterSingleton<IConfigManager, ConfigManager>();
            Mvx.RegisterType<IConfigRepository, ConfigRepository>();

            Mvx.RegisterType<ILogSender, LogSender>();
            Mvx.RegisterType<IBackgroundThreading, BackgroundThreading>();

            // Shared Domain
            Mvx.LazyConstructAndRegisterSingleton<ILastKnownLanguage, LastKnownLanguage>();
            Mvx.RegisterType<ILastKnownLanguageRepository, LastKnownLanguageRepository>();
            // UserAccount and ServiceAccounts are shared singletons, so the sign-in state App
            // checks at startup comes from the same instance the rest of the app uses.
            Mvx.LazyConstructAndRegisterSingleton<IUserAccount, UserAccount>();
            Mvx.LazyConstructAndRegisterSingleton<IServiceAccounts, ServiceAccounts>();
            Mvx.RegisterType<IProfileImageUpdater, ProfileImageUpdater>();


            Mvx.LazyConstructAndRegisterSingleton<IPersonaExclusionZone, PersonaExclusionZone>();

            // The firmware update service and the audio-device pipeline are singletons, while the
            // device register and the UDP receivers below are transient and built fresh per
            // resolve.
            Mvx.LazyConstructAndRegisterSingleton<IFirmwareUpdateService, FirmwareUpdateService>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceSetupWorkflow, AudioDeviceSetupWorkflow>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceFilter, AudioDeviceFilter>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceManager, AudioDeviceManager>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceCommandSender, AudioDeviceCommandSender>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceMessageReceiver, AudioDeviceMessageReceiver>();
            Mvx.LazyConstructAndRegisterSingleton<IStateChangeMessageReceiver, StateChangeMessageReceiver>();
            Mvx.LazyConstructAndRegisterSingleton<IAudioDeviceDiscovery, AudioDeviceDiscovery>();
            Mvx.RegisterType<IAudioDeviceRegister, AudioDeviceRegister>();
            // Registers RaldaliaPlayer as a single lazy instance behind all of its interfaces
            // except INotifyPropertyChanged, so that general interface does not resolve to the
            // player.
            new[] { typeof (RaldaliaPlayer) }
                .AsInterfaces(typeof (RaldaliaPlayer).GetInterfaces().Where(i => i != typeof (INotifyPropertyChanged)).ToArray())
                .RegisterAsLazySingleton();

            Mvx.LazyConstructAndRegisterSingleton<IUdpClientProvider, UdpClientProvider>();
            Mvx.RegisterType<IUdpSocketReceiver, UdpSocketReceiver>();
            Mvx.RegisterType<IUdpSocketReceiverProvider, UdpSocketReceiverProvider>();
            
            Mvx.RegisterType<IFirmwareUpdateCheck, FirmwareUpdateCheck>();
            Mvx.RegisterType<IFirmwareUpdateCheckRepository, FirmwareUpdateCheckRepository>();
            // AsInterfaces with no argument exposes AudioDeviceRepository under every interface it
            // implements, all resolving to one lazily created instance; unlike the player above,
            // nothing is filtered out.
            new[] { typeof (AudioDeviceRepository) }
                .AsInterfaces()
                .RegisterAsLazySingleton();
            Mvx.LazyConstructAndRegisterSingleton<IHeartbeatMonitor, HeartbeatMonitor>();

            Mvx.LazyConstructAndRegisterSingleton<IContentSearch, ContentSearch>();
            Mvx.RegisterType<IHomeContentStore, HomeContentStore>();
            Mvx.RegisterType<IRecentActivityRepository, RecentActivityRepository>();
            Mvx.RegisterType<IRecommendationsRepository, RecommendationsRepository>();
            Mvx.RegisterType<IRecentSearchesRepository, RecentSearchesRepository>();
            Mvx.LazyConstructAndRegisterSingleton<IBrowsableContentServices, BrowsableContentServices>();
            Mvx.LazyConstructAndRegisterSingleton<ILocalChangeTracker, LocalChangeTracker>();
            Mvx.RegisterType<ITasty, Tasty>();

            // A single hub is needed so that publishers and subscribers resolving IMvxMessenger
            // separately still share one subscription list.
            Mvx.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();

            Mvx.RegisterType<IFtuInProgressStatusRepository, FtuInProgressStatusRepository>();
            Mvx.RegisterType<IFtuStateRepository, FtuStateRepository>();
            Mvx.RegisterType<IFtuStageFactory, FtuStageFactory>();
            // FtuState is shared, so the start workflow and every other consumer see the same
            // state, while its repositories and stage factory are transient.
            Mvx.LazyConstructAndRegisterSingleton<IFtuState, FtuState>();
            Mvx.RegisterType<ISelectedGenresRepository, SelectedGenresRepository>();
            Mvx.RegisterType<IFtuExternalActions, FtuExternalActions>();
            Mvx.LazyConstructAndRegisterSingleton<IMiniPlayerInformer, MiniPlayerInformer>();
            Mvx.RegisterType<IPlayabilityService, PlayabilityService>();
            Mvx.RegisterType<IViewContentStore, ViewContentStore>();
            // Registers the closed generic for Home only; any other view type needs its own
            // registration.
            Mvx.RegisterType<IViewRepository<Home>, ViewRepository<Home>>();
            Mvx.RegisterType<ILauncherMessageStateRepository, LauncherMessageStateRepository>();
            Mvx.LazyConstructAndRegisterSingleton<ISuspendResumeService, SuspendResumeService>();

            Mvx.RegisterType<IPresetCache, PresetCache>();
            Mvx.RegisterType<IPresetInfoRepository, PresetInfoRepository>();
            
            Mvx.RegisterType<IFederatedLoginFlow, FederatedLoginFlow>();

            Mvx.RegisterType<ISupportLibrary, SupportLibrary>();

            // Resolves at once rather than lazily, so IStringLoader must already be registered;
            // this sets the loader for CoreTranslation, while App afterwards sets the one for the
            // app's own Translation.
            Teltetec.Core.Infrastructure.Strings.CoreTranslation.StringLoader = Mvx.Resolve<IStringLoader>();
        }
    }
}
