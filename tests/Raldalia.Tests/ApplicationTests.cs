/*
 * Runs the app's view models end to end inside a freshly wired MvvmCross container. A separate
 * dotnet process serves the cloud API on a loopback port, and a UDP socket plays the speaker. The
 * constructor starts that process, points the app at it through environment variables, fixes the
 * culture and calls Wire, so each test begins with a new IoC provider. Screens is the view
 * dispatcher, so every navigation is recorded and its view model built through the loader. Dispose
 * stops the app's speaker sockets, restores the culture, ends the process and deletes the data
 * folder.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross.Core.ViewModels;
using MvvmCross.Core.Views;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.WebBrowser;
using Newtonsoft.Json.Linq;
using Raldalia.Application;
using Raldalia.Application.Environment;
using Raldalia.Application.Services;
using Raldalia.Application.ViewModels;
using Raldalia.Application.ViewModels.Account;
using Raldalia.Application.ViewModels.Details.SeeAll;
using Raldalia.Application.ViewModels.FTU;
using Raldalia.Application.ViewModels.Player;
using Raldalia.Application.ViewModels.Profile;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Core.Domain.Player.Model;
using Teltetec.Core.Domain.Account.Api;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.Account.Model.FederatedLogin;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Messaging;
using Teltetec.Core.Domain.DeltaModule.Services;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Media;
using Teltetec.Core.Infrastructure.Strings;
using Teltetec.Core.Infrastructure.Utilities;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The rules of Raldalia.Application's jobs, run through its view models as its own App and DependencyRegister wire them, with
    /// MvvmCross's request → loader → locator path behind a view dispatcher that records each screen it is asked
    /// for. Stood in for: the phone (what Raldalia.Droid's Setup registers), the cloud (stubs/CloudApi on a free loopback
    /// port) and, for the player, a speaker (a UDP socket on its own 127.0.0.x address).
    /// </summary>
    [Collection("Mvx")]
    public sealed class ApplicationTests : IDisposable
    {
        /// <summary>
        /// Upper bound on the wait for each expected speaker frame in the player command test.
        /// </summary>
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(15);
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own folder, which holds the
        /// cloud's data and is deleted in Dispose.
        /// </summary>
        private readonly string _dataDir = Directory.CreateTempSubdirectory("raldalia-app-tests").FullName;
        private readonly Screens _screens = new Screens();
        /// <summary>
        /// The cloud server process; it is killed if still running and then disposed in Dispose.
        /// </summary>
        private readonly Process _cloud;
        /// <summary>
        /// Base address taken from the server's "Now listening on" line; the SMS code lookup is
        /// built on it.
        /// </summary>
        private readonly string _cloudUrl;
        /// <summary>
        /// Field initialisers run before the constructor body, so this holds the culture from
        /// before en-GB is set; Dispose puts it back.
        /// </summary>
        private readonly CultureInfo _culture = CultureInfo.CurrentCulture;

        static ApplicationTests()
        {
            // Runs once per type and only when the environment gives no data folder, so an outer
            // setting wins and all tests share one folder.
            if (System.Environment.GetEnvironmentVariable("RALDALIA_DATA_DIR") == null)
            {
                System.Environment.SetEnvironmentVariable("RALDALIA_DATA_DIR", Directory.CreateTempSubdirectory("raldalia-app-data").FullName);
            }
        }

        public ApplicationTests()
        {
            (_cloud, _cloudUrl) = StartCloud(Path.Combine(_dataDir, "cloud"));
            // Set before Wire, so anything the wiring or the app reads from the environment
            // already sees the local cloud and discovery address.
            System.Environment.SetEnvironmentVariable("RALDALIA_API_URL", _cloudUrl);
            System.Environment.SetEnvironmentVariable("RALDALIA_DISCOVERY_ADDRESS", "127.0.0.1");
            CultureInfo.CurrentCulture = new CultureInfo("en-GB");
            Wire();
        }

        [Fact]
        public async Task SigningUpByPhoneCarriesTheNumberAndModeFromScreenToScreen()
        {
            // A random eight-digit suffix in 10000000–99999999 makes a clash with an account left
            // by an earlier test unlikely; e.g. +8613812345678.
            string number = "+86138" + Random.Shared.Next(10000000, 99999999);
            var login = Show<LoginViewModel>();
            login.IsMobileLogin = true;
            login.Name = "Ada Lovelace";
            // Substring(3) drops "+86", so the login screen gets only 13812345678 and the next
            // screen is expected to show the whole number again.
            login.PhoneNumber = number.Substring(3);
            login.HasAgreedToTsAndCs = true;

            await login.SubmitCommand.ExecuteAsync();

            // Login → ConfirmMobileNumber: Init(registerRequest) gets the request with the whole number.
            var confirm = _screens.Last<ConfirmMobileNumberViewModel>();
            Assert.Equal(number, confirm.MobileNumber);

            await confirm.ConfirmCommand.ExecuteAsync();

            // ConfirmMobileNumber → VerifyMobileNumber: Init(mode, mobileNumber) gets the number to verify...
            var verify = _screens.Last<VerifyMobileNumberViewModel>();
            Assert.Contains(number, verify.IntroText);
            // Reads from the server the code it would have sent by SMS; the number is escaped
            // because "+" must be encoded in the path.
            string code = (string)JObject.Parse(await new HttpClient().GetStringAsync($"{_cloudUrl}/v1/stub/sms/{Uri.EscapeDataString(number)}"))["code"];
            // Splits the code into one-character strings; at least six are needed, one per digit
            // box, or the indexing below throws.
            var digits = code.Select(c => c.ToString()).ToArray();
            (verify.Digit1, verify.Digit2, verify.Digit3, verify.Digit4, verify.Digit5, verify.Digit6) = (digits[0], digits[1], digits[2], digits[3], digits[4], digits[5]);

            await verify.SubmitCommand.ExecuteAsync();

            // ...and the Registration mode, which after sign-in leads on to the setup chat for a new account.
            var shown = _screens.Requests.Last();
            // The last request must be the setup home screen, asked for with ClearBackStack set to
            // "true".
            Assert.Equal(typeof(FtuHomeViewModel), shown.ViewModelType);
            Assert.Equal("true", shown.PresentationValues["ClearBackStack"]);
            // Reads the signed-in account back to check how the entered name was split and that
            // the full number was stored.
            var me = await Mvx.Resolve<IUserAccount>().GetUserDetails(true);
            Assert.Equal(("Ada", "Lovelace", number), (me.FirstName, me.LastName, me.MobileNumber));
        }

        [Fact]
        public async Task AtStartSignedOutGoesToLoginAndSignedInWithNoSetupLeftGoesHome()
        {
            // Cleared stored credentials make the first start see a signed-out user.
            await Mvx.Resolve<IUserCredentialsRepository>().ClearAsync();

            await Mvx.Resolve<IStartupWorkflow>().OnStart();

            _screens.Last<LoginViewModel>();

            // Registers an email account straight through the API with a unique address; a refusal
            // fails the test with the server's reason.
            var account = await Mvx.Resolve<IApi>().MakeRequest<RegisterRequest, RegistrationResult, RegistrationError>(r =>
            {
                r.Email = $"grace-{Guid.NewGuid():N}@example.com";
                r.Password = "hopper-1906";
                r.FirstName = "Grace";
                r.CountryCode = "gb";
            }, e => Assert.Fail("registration refused: " + e.ErrorReason));
            await Mvx.Resolve<IUserAccount>().SignIn(account.Credentials);
            // With the in-progress setup status deleted, no setup is left, so the second start
            // should lead home.
            await Mvx.Resolve<IFtuInProgressStatusRepository>().Delete();

            await Mvx.Resolve<IStartupWorkflow>().OnStart();

            _screens.Last<HomeViewModel>();
            Assert.Equal("true", _screens.Requests.Last().PresentationValues["ClearBackStack"]);
        }

        [Fact]
        public async Task PlayerCommandsReachTheCurrentSpeaker()
        {
            using var speaker = new UdpClient(new IPEndPoint(IPAddress.Parse("127.0.0." + Random.Shared.Next(100, 250)), 0));
            var heard = new BlockingCollection<AudioDeviceCommand>();
            // Parses each datagram into a command and queues it; the loop ends only when the
            // socket is disposed at the end of the test and ReceiveAsync throws.
            _ = Task.Run(async () =>
            {
                while (true)
                {
                    var datagram = await speaker.ReceiveAsync();
                    heard.Add(AudioDeviceCommand.Parse(datagram.Buffer));
                }
            });
            // The real address and the OS-chosen port are read back and given to the device, so
            // the app's commands reach this socket.
            var local = (IPEndPoint)speaker.Client.LocalEndPoint;
            Mvx.Resolve<IRaldaliaPlayer>().SetCurrentDevice(new AudioDevice("Kitchen_0903123", "2c4d79aa0077", local.Address.ToString(), local.Port), true);
            var player = Show<PlayerViewModel>();

            foreach (var (command, keyword) in new[] { (player.PlayCommand, "PLAY"), (player.PauseCommand, "PAUSE"), (player.SkipTrackCommand, "NEXT"), (player.SkipPreviousTrackCommand, "PREV") })
            {
                command.Execute();
                // Each command gets a fresh deadline of its own.
                var deadline = DateTime.UtcNow + Patience;
                AudioDeviceCommand frame;
                do
                {
                    // TryTake waits only the time left, clamped to zero once the deadline has
                    // passed so the timeout is never negative. Frames of another type or keyword
                    // are skipped, so other traffic from the app does not fail the test.
                    Assert.True(heard.TryTake(out frame, TimeSpan.FromTicks(Math.Max(0, (deadline - DateTime.UtcNow).Ticks))), "the speaker never heard " + keyword);
                }
                while (frame?.MessageType != AudioDeviceMessageType.PlaybackControl || frame.MessageData != keyword);
            }
        }

        [Fact]
        public async Task ThePlayerTellsItsViewToHideTheArtworkWhenTheSpeakerTurnsBusy()
        {
            // Port 7777 on a random address; the test only publishes a message for this device and
            // never reads from the port.
            var device = new AudioDevice("Kitchen_0903123", "2c4d79aa0078", "127.0.0." + Random.Shared.Next(100, 250), 7777);
            Mvx.Resolve<IRaldaliaPlayer>().SetCurrentDevice(device, true);
            var player = Show<PlayerViewModel>();
            // Subscribing after OnAppearing keeps that call's own property changes out of the
            // queue.
            await player.OnAppearing();
            var changed = new ConcurrentQueue<string>();
            player.PropertyChanged += (sender, e) => changed.Enqueue(e.PropertyName);

            // The speaker reports state 3: buffering.
            Mvx.Resolve<IMvxMessenger>().Publish(new PlayStateChangedMessage(this, device, 3));

            // Checked straight after Publish, with no wait.
            Assert.True(player.IsBusy);
            Assert.Contains(nameof(player.ShowArtwork), changed);
        }

        [Fact]
        public async Task SeeAllListsLeaveTheBusyStateWhenTheirFirstPageComesBackEmpty()
        {
            // No service is named, so each first page is refused before it is sent and comes back empty.
            foreach (var screen in new ViewModelBase[] { Show<AllPlaylistsViewModel>(), Show<AllAlbumsViewModel>(), Show<AllTracksViewModel>() })
            {
                // Each screen is checked right after its own OnAppearing, so a busy flag left on
                // is caught for that screen.
                await screen.OnAppearing();
                Assert.False(screen.IsBusy, screen.GetType().Name + " stays busy");
            }
        }

        public void Dispose()
        {
            // The app's speaker sockets (bound when a start initialises the device manager) are closed, so later
            // tests can bind the same ports.
            Task.WhenAll(Mvx.Resolve<IAudioDeviceMessageReceiver>().Stop(), Mvx.Resolve<IStateChangeMessageReceiver>().Stop(),
                Mvx.Resolve<IAudioDeviceDiscovery>().Disconnect()).Wait(TimeSpan.FromSeconds(5));
            CultureInfo.CurrentCulture = _culture;
            // Kill is only called while the process runs; the exit wait is capped at 5 seconds.
            if (!_cloud.HasExited)
            {
                _cloud.Kill();
                _cloud.WaitForExit(5000);
            }
            _cloud.Dispose();
            // A recursive delete; an IOException, such as from a file still open, leaves the
            // folder behind instead of failing the test.
            try
            {
                Directory.Delete(_dataDir, true);
            }
            catch (IOException)
            {
            }
        }

        /// <summary>A new container wired as the app is: MvvmCross's services, the phone's, then Raldalia.Application's App.</summary>
        private void Wire()
        {
            // Replacing the provider drops every singleton from an earlier Wire.
            Mvx.IocProvider = new MvxSimpleIoCContainer();
            // The inline dispatcher runs main-thread work on the calling thread.
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(MvxInlineMainThreadDispatcher.Instance);
            Mvx.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            // _screens receives every navigation the app asks for.
            Mvx.RegisterSingleton<IMvxViewDispatcher>(_screens);

            // What Raldalia.Droid's Setup (and MvvmCross's Android plugins) register for the phone.
            Mvx.RegisterSingleton<IApiConstants>(new Constants());
            // Phone services are answered by member name; property getters arrive as "get_" plus
            // the property name.
            Mvx.RegisterSingleton(Phone<IHttpClientFactory>.With(name => new HttpClient()));
            Mvx.RegisterSingleton(Phone<IStringLoader>.With(name => "{0}"));
            // Only get_AppName returns the app name; every other member returns "1.0.0".
            Mvx.RegisterSingleton(Phone<IClientInformation>.With(name => name == "get_AppName" ? "Raldalia" : "1.0.0"));
            Mvx.RegisterSingleton(Phone<IDeviceInformation>.With(name =>
                name == "get_Platform" ? Platform.Android : name == "get_UniqueIdentifier" ? "phone-0001" : "en-GB"));
            // Confirm always agrees, GetInput gives a null input and any other member returns
            // null.
            Mvx.RegisterSingleton(Phone<IDialog>.With(name => name == "Confirm" ? Task.FromResult(true) : name == "GetInput" ? Task.FromResult<string>(null) : null));
            // No sign-in providers are offered; any other member throws.
            Mvx.RegisterSingleton(Phone<ILoginUIFactory>.With(name => name == "get_SupportedProviders" ? new string[0] : name == "IsProviderSupported" ? false : Unexpected(name)));
            Mvx.RegisterSingleton(Phone<IAppLauncher>.With(name => false));
            // These services throw on any call, so a test that reaches one fails with the member's
            // name.
            Mvx.RegisterSingleton(Phone<IServiceAuthenticator>.With(Unexpected));
            Mvx.RegisterSingleton(Phone<IProfileImageGenerator>.With(Unexpected));
            Mvx.RegisterSingleton(Phone<IWifiDiscoveryService>.With(Unexpected));
            Mvx.RegisterSingleton(Phone<IPhotoProvider>.With(Unexpected));
            Mvx.RegisterSingleton(Phone<IImageDownloader>.With(Unexpected));
            Mvx.RegisterSingleton(Phone<IMobileCountryMapping>.With(Unexpected));
            Mvx.RegisterSingleton(Phone<IMvxWebBrowserTask>.With(Unexpected));

            // App is registered last, after the services registered above.
            Mvx.RegisterSingleton<IMvxViewModelLocatorCollection>(new App());
        }

        /// <summary>Shows a view model as the presenter does for a view Android starts itself: by type, through the loader.</summary>
        private T Show<T>() where T : class, IMvxViewModel
            => (T)Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(new MvxViewModelRequest(typeof(T), null, null), null);

        /// <summary>
        /// Returns object so it fits in conditional expressions and as a Func&lt;string,
        /// object&gt;, but it always throws.
        /// </summary>
        private static object Unexpected(string name) => throw new InvalidOperationException(name + " was not expected");

        /// <summary>Starts stubs/CloudApi (built beside this test's configuration) on a free loopback port.</summary>
        private static (Process, string) StartCloud(string data)
        {
            // Trimming the trailing separator makes Name the last folder: for
            // bin/<configuration>/<framework>/, Name is the framework folder and Parent.Name the
            // configuration.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var root = output;
            // Walks up to the first folder holding stubs/CloudApi; if none exists, root becomes
            // null and the loop throws.
            while (!Directory.Exists(Path.Combine(root.FullName, "stubs", "CloudApi")))
            {
                root = root.Parent;
            }
            // Uses DOTNET_HOST_PATH when set, else "dotnet" from PATH.
            var start = new ProcessStartInfo(System.Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false
            };
            // The server's dll is taken from the same configuration and framework folders as this
            // test's output; port 0 lets the server pick a free port.
            foreach (var arg in new[] { Path.Combine(root.FullName, "stubs", "CloudApi", "bin", output.Parent.Name, output.Name, "CloudApi.dll"), "--urls", "http://127.0.0.1:0", "--data", data })
            {
                start.ArgumentList.Add(arg);
            }
            // RunContinuationsAsynchronously keeps whatever awaits the result off the thread that
            // reads the server's output.
            var listening = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            var cloud = new Process { StartInfo = start, EnableRaisingEvents = true };
            cloud.OutputDataReceived += (sender, e) =>
            {
                // Only the first matching line counts; TrySetResult ignores later ones.
                if (e.Data?.StartsWith("Now listening on: ", StringComparison.Ordinal) == true)
                {
                    listening.TrySetResult(e.Data.Substring("Now listening on: ".Length).Trim());
                }
            };
            // An exit before the server listens faults the task; once a result is set, this has no
            // effect.
            cloud.Exited += (sender, e) => listening.TrySetException(new InvalidOperationException("the cloud stand-in exited"));
            cloud.Start();
            // Both streams are read asynchronously, so a full pipe cannot block the child.
            cloud.BeginOutputReadLine();
            cloud.BeginErrorReadLine();
            // Waits up to 60 seconds; if the process exited first, Wait throws the fault instead
            // of returning.
            Assert.True(listening.Task.Wait(TimeSpan.FromSeconds(60)), "the cloud stand-in did not start listening");
            return (cloud, listening.Task.Result);
        }

        /// <summary>The app's cloud settings, with the address from RALDALIA_API_URL as Raldalia.Application's base reads it.</summary>
        private sealed class Constants : ApiConstantsBase
        {
            public override string ClientId => "raldalia-tests";

            public override string ClientSecret => "secret";
        }

        /// <summary>
        /// The view dispatcher: records each request and builds its view model through MvvmCross's loader (and so
        /// Raldalia.Application's locator), as the presenter does; closes and other hints are recorded too.
        /// </summary>
        private sealed class Screens : IMvxViewDispatcher
        {
            /// <summary>
            /// A concurrent queue, so shows made from other threads can enqueue while a test reads.
            /// </summary>
            private readonly ConcurrentQueue<(MvxViewModelRequest Request, IMvxViewModel ViewModel)> _shown = new ConcurrentQueue<(MvxViewModelRequest, IMvxViewModel)>();

            public IEnumerable<MvxViewModelRequest> Requests => _shown.Select(s => s.Request);

            public List<MvxPresentationHint> Hints { get; } = new List<MvxPresentationHint>();

            public T Last<T>() where T : IMvxViewModel
            {
                // On an empty queue this is the default tuple with null members, and the message
                // below reports "nothing".
                var last = _shown.LastOrDefault();
                Assert.True(last.ViewModel is T, $"expected {typeof(T).Name} to be shown last, not {last.Request?.ViewModelType?.Name ?? "nothing"}");
                return (T)last.ViewModel;
            }

            public bool ShowViewModel(MvxViewModelRequest request)
            {
                // The view model is built first and then recorded with its request; if loading
                // throws, nothing is recorded.
                _shown.Enqueue((request, Mvx.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null)));
                return true;
            }

            public bool ChangePresentation(MvxPresentationHint hint)
            {
                // Hints is a plain List, so adds are locked.
                lock (Hints)
                {
                    Hints.Add(hint);
                }
                return true;
            }
        }
    }

    /// <summary>A phone service behind interface <typeparamref name="T"/> (as Raldalia.Droid registers): each call is answered by name; events are accepted.</summary>
    public class Phone<T> : DispatchProxy where T : class
    {
        private Func<string, object> _answer;

        /// <summary>
        /// Builds the proxy for T and attaches the answer function each call is routed to.
        /// </summary>
        public static T With(Func<string, object> answer)
        {
            // Create returns the proxy as T; the cast through object reaches this class's _answer.
            var service = Create<T, Phone<T>>();
            ((Phone<T>)(object)service)._answer = answer;
            return service;
        }

        /// <summary>
        /// Event add and remove accessors return null; every other call is answered by its name
        /// alone, so overloads share one answer and arguments are never seen.
        /// </summary>
        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name.StartsWith("add_") || method.Name.StartsWith("remove_") ? null : _answer(method.Name);
    }
}
