// Tests of Raldalia.Core.Domain. LocalCloud stands in for the maker's cloud, Outside<T> for the other outside
// parties (speakers, phone, screens).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;
using MvvmCross.Platform.IoC;
using MvvmCross.Plugins.Messenger;
using MvvmCross.Plugins.WebBrowser;
using Raldalia.Core.Domain.Ftu.Model;
using Raldalia.Core.Domain.Ftu.Model.FtuStages;
using Raldalia.Core.Domain.Personalisation.Model;
using Raldalia.Core.Domain.Player.Model;
using Raldalia.Core.Domain.Presets.Model;
using Raldalia.Core.Domain.Strings;
using Raldalia.Core.Domain.Support.Model;
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using Teltetec.Core.Domain.DeltaModule.Model.Messages;
using Teltetec.Core.Domain.DeltaModule.Model.Radio;
using Teltetec.Core.Domain.DeltaModule.Services;
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Api;
using Teltetec.Core.Infrastructure.Authentication;
using Teltetec.Core.Infrastructure.Authentication.AuthHeader;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Config;
using Teltetec.Core.Infrastructure.Environment;
using Teltetec.Core.Infrastructure.Strings;
using Teltetec.Core.Infrastructure.Utilities.Time;
using Raldalia.Application;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The rules Raldalia.Core.Domain's jobs rest on, run through Raldalia.Core.Domain's own classes wired in Mvx as Raldalia.Application's DependencyRegister
    /// wires them. Only outside parties are stood in for: the cloud (an HTTP server on 127.0.0.1), the speakers
    /// (answering the app's commands with the messages their replies become), the phone and its screens.
    /// </summary>
    [Collection("Mvx")]
    public class CoreDomainTests : IAsyncLifetime
    {
        private static readonly TimeSpan Patience = TimeSpan.FromSeconds(10);
        private readonly LocalCloud _cloud = new LocalCloud();
        private readonly Dictionary<AudioDevice, Speaker> _speakers = new Dictionary<AudioDevice, Speaker>();
        private readonly string _userId = "me-" + Guid.NewGuid().ToString("N");
        private int _profileSetups;
        private Task _replies = Task.CompletedTask;

        static CoreDomainTests()
        {
            if (Environment.GetEnvironmentVariable("RALDALIA_DATA_DIR") == null)
            {
                Environment.SetEnvironmentVariable("RALDALIA_DATA_DIR", Path.Combine(Path.GetTempPath(), "raldalia-tests-" + Guid.NewGuid().ToString("N")));
            }
        }

        /// <summary>Wires the container and signs a user in.</summary>
        public async Task InitializeAsync()
        {
            Wire();
            await Mvx.Resolve<IUserCredentialsRepository>().SaveCredentialsAsync(
                new UserCredentials { Id = _userId, AccessToken = "token-" + _userId, RefreshToken = "refresh", TokenType = "bearer" });
        }

        /// <summary>Stops the cloud.</summary>
        public Task DisposeAsync()
        {
            _cloud.Dispose();
            return Task.CompletedTask;
        }

        [Fact]
        public async Task SetupChatRunsItsStagesInOrderAndResumesWhereItWasLeft()
        {
            int delay = FtuStepCollection.DefaultDelayMs, animation = FtuStepCollection.DefaultAnimationDelayMs;
            FtuStepCollection.DefaultDelayMs = FtuStepCollection.DefaultAnimationDelayMs = 0;
            try
            {
                await RunSetupChatTwice();

                // A chat saved on its last stage (the speaker stage just finished) still finishes when it comes back.
                await Mvx.Resolve<IFtuStateRepository>().Save(new FtuProgress(new List<FtuProgressStep>(), 4, 0));
                Wire();
                var last = Mvx.Resolve<IFtuState>();
                var home = new TaskCompletionSource<bool>();
                last.HomeNavigateAction = () => home.TrySetResult(true);
                await last.Initialise();
                await last.Update();
                await Answer(last, "general_continue");
                await home.Task.WaitAsync(Patience);
            }
            finally
            {
                FtuStepCollection.DefaultDelayMs = delay;
                FtuStepCollection.DefaultAnimationDelayMs = animation;
            }
        }

        private async Task RunSetupChatTwice()
        {
            Wire();
            _cloud.Routes["/v1/user/tasteprofile?force=true"] = "{}";
            await Mvx.Resolve<IFtuStateRepository>().Delete();

            // First run: marketing declined; the cloud links no music service, so the chat goes on to the
            // profile stage, which leaves for the artist picker. There the app is closed.
            var chat = Mvx.Resolve<IFtuState>();
            await chat.Initialise();
            await chat.Update();
            await Answer(chat, "ftu_general_nothanks");
            await Until(() => _profileSetups == 1, "the profile stage to open the artist picker");

            // Next start (a fresh container): the saved chat comes back and resumes at the profile stage.
            Wire();
            var resumed = Mvx.Resolve<IFtuState>();
            var home = new TaskCompletionSource<bool>();
            resumed.HomeNavigateAction = () => home.TrySetResult(true);
            await resumed.Initialise();
            Assert.Equal(new[] { "ftu_marketing_subscribe_offer", "ftu_general_nothanks" }, Texts(resumed));
            await resumed.Update();
            await Until(() => _profileSetups == 2, "the resumed profile stage to open the artist picker again");
            await resumed.Update();
            await Answer(resumed, "ftu_general_nothanks");
            await Answer(resumed, "general_continue");
            await home.Task.WaitAsync(Patience);

            Assert.Equal(new[] { "ftu_marketing_subscribe_offer", "ftu_general_nothanks", "ftu_profile_intro", "ftu_speaker_intro",
                "ftu_general_nothanks", "ftu_finish_complete" }, Texts(resumed));
            Assert.Equal(5, (await Mvx.Resolve<IFtuStateRepository>().Load()).CurrentStage);
        }

        [Fact]
        public async Task PresetCacheFillsPresetsFromTheCloudOnceAndSaysWhoseTastePresetsTheyAre()
        {
            var run = Guid.NewGuid().ToString("N");
            string playlist = "pl-" + run, annsMix = "ann-" + run, myMix = "my-" + run;
            _cloud.Routes["/v1/user/services"] = "{\"services\":[{\"id\":\"deezer\",\"name\":\"Deezer\",\"signed_in\":true}]}";
            _cloud.Routes["/v1/user/playables/" + playlist] = "{\"id\":\"" + playlist + "\",\"name\":\"Road Trip\",\"image_set\":[{\"image_640\":\"http://127.0.0.1/road.jpg\"}],\"parameters\":{\"type\":\"playlist\",\"service\":\"deezer\"}}";
            _cloud.Routes["/v1/user/playables/" + annsMix] = "{\"id\":\"" + annsMix + "\",\"name\":\"Ann's mix\",\"user_id\":\"ann\",\"first_name\":\"Ann\",\"last_name\":\"Lee\",\"parameters\":{\"type\":\"taste\",\"mode\":\"discovery\",\"filters\":{\"genres\":[{\"id\":\"g1\",\"name\":\"Jazz\"}]}}}";
            _cloud.Routes["/v1/user/playables/" + myMix] = "{\"id\":\"" + myMix + "\",\"name\":\"Mine\",\"user_id\":\"" + _userId + "\",\"parameters\":{\"type\":\"taste\"}}";
            var kitchen = new List<PresetInfo> { Preset(1, playlist), Preset(2, annsMix), Preset(3, myMix),
                new PresetInfo { PresetId = 4, ChannelType = "spotify", StationId = "spotify:playlist:1", StationName = "Liked" } };

            await Mvx.Resolve<IPresetCache>().PopulateAdditionalInfo(kitchen);

            Assert.Equal(new[] { "Road Trip", "Jazz", "home_heading_playme", "Liked" }, kitchen.Select(p => p.StationName));
            Assert.Equal(new[] { "presets_playlist_description", "music_now_discovery: Ann Lee", "details_playme_subtitle", "" },
                kitchen.Select(p => p.SummaryText ?? ""));
            Assert.Equal("http://127.0.0.1/road.jpg", kitchen[0].Images.Image640Uri.ToString());

            // Another speaker holding the same stations in other slots is filled from the cache: the cloud is gone.
            var asked = _cloud.Requests.Count;
            _cloud.Dispose();
            var lounge = new List<PresetInfo> { Preset(1, annsMix), Preset(2, playlist) };
            await Mvx.Resolve<IPresetCache>().PopulateAdditionalInfo(lounge);

            Assert.Equal(new[] { "Jazz", "Road Trip" }, lounge.Select(p => p.StationName));
            Assert.Equal(new[] { "music_now_discovery: Ann Lee", "presets_playlist_description" }, lounge.Select(p => p.SummaryText));
            Assert.Equal(asked, _cloud.Requests.Count);
        }

        [Fact]
        public async Task PlayerTakesUpTheSpeakerPlayingSpotifyAndFollowsItsPlayState()
        {
            AddSpeaker("Kitchen_0903123", null, 1);
            var lounge = AddSpeaker("Lounge_0903124", "{\"play_title\":\"Nils Frahm\",\"play_subtitle\":\"Says\",\"play_identity\":\"spotify:track:1\","
                + "\"play_type\":\"spotify\",\"play_object\":\"{\\\"type\\\":\\\"song\\\",\\\"id\\\":\\\"t1\\\",\\\"name\\\":\\\"Says\\\","
                + "\\\"image_url\\\":{\\\"image_640\\\":\\\"http://127.0.0.1/says.jpg\\\"}}\"}", 0);
            var player = Mvx.Resolve<IRaldaliaPlayer>();

            // Back from the Spotify app with no speaker chosen.
            player.Resume();

            // The speaker's play data may come with the take-up or with the player's own query after it.
            await Until(() => player.CurrentDevice?.Id == lounge.Id && player.PlayerState == PlayerState.Playing && player.Artwork != null,
                "the player to take up the Lounge speaker and its artwork");
            Assert.Equal("http://127.0.0.1/says.jpg", player.Artwork);
            Assert.Equal("Says", player.GetCurrentPlayingTrack().Name);

            // The speaker is paused from its own buttons and pushes its new state.
            _speakers[lounge].PlayState = 2;
            Mvx.Resolve<IMvxMessenger>().Publish(new PlayStateChangedMessage(this, lounge, 2));
            await Until(() => player.PlayerState == PlayerState.Paused, "the player to follow the pause");
        }

        [Fact]
        public async Task HelpDocumentsAreFetchedInThePhoneLanguageAndKeptForWhenTheCloudIsAway()
        {
            const string path = "/v1/support/?lang=de";
            _cloud.Routes[path] = "{\"Lautsprecher\":[{\"header\":\"Einrichtung\",\"questions\":[{\"question\":\"Wie?\",\"answer\":\"Siehe <a href='https://hilfe.example/agb'>AGB</a> und <a href='https://hilfe.example/agb'>AGB</a>.\"}]}],\"Konto\":[]}";
            var library = Mvx.Resolve<ISupportLibrary>();

            var fetched = await library.GetDocumentation(false);

            Assert.Equal(new[] { "Lautsprecher", "Konto" }, fetched.Sections.Select(s => s.Name));
            // An answer that links the same page twice is shown with the link on its last mention.
            Assert.Equal("Siehe AGB und AGB.", StringUtilities.Linkify(fetched.Sections[0].Items[0].Questions[0].Answer, out var links));
            Assert.Equal(new[] { 14, 17 }, links["https://hilfe.example/agb"]);

            // The cloud's documents change: cache-only reads keep the stored copy, a full read takes the new one.
            _cloud.Routes[path] = "{\"Konto\":[{\"header\":\"Anmelden\",\"questions\":[]}]}";
            Assert.Equal("Lautsprecher", (await library.GetDocumentation(true)).Sections[0].Name);
            Assert.Equal("Konto", (await library.GetDocumentation(false)).Sections[0].Name);

            _cloud.Dispose();
            Assert.Equal("Anmelden", (await library.GetDocumentation(false)).Sections[0].Items[0].Header);
        }

        /// <summary>A fresh container, registered as Raldalia.Application's DependencyRegister does, with the outside parties.</summary>
        private void Wire()
        {
            Mvx.IocProvider = new MvxSimpleIoCContainer();
            Translation.StringLoader = CoreTranslation.StringLoader = new KeyStrings();

            Mvx.RegisterSingleton<IStringLoader>(new KeyStrings());
            DependencyRegister.Register();

            // The platform and the outside parties.
            Mvx.RegisterSingleton<IApiConstants>(_cloud);
            Mvx.RegisterSingleton<IHttpClientFactory>(_cloud);
            Mvx.RegisterSingleton<IMvxMainThreadDispatcher>(new MvxInlineMainThreadDispatcher());
            Mvx.RegisterSingleton(Outside<IAudioDeviceManager>.With(SpeakerLink));
            Mvx.RegisterSingleton(Outside<IDeviceInformation>.With((name, args) =>
                name == "get_Language" ? "de-DE" : name == "get_Platform" ? (object)Platform.Android : Unexpected(name)));
            Mvx.RegisterSingleton(Outside<IFtuExternalActions>.With((name, args) =>
                name == "SetupProfile" ? ++_profileSetups : Unexpected(name)));
            Mvx.RegisterSingleton(Outside<IProfileImageGenerator>.With(Unexpected));
            Mvx.RegisterSingleton(Outside<IAudioDeviceSetupWorkflow>.With(Unexpected));
            Mvx.RegisterSingleton(Outside<IWifiDiscoveryService>.With(Unexpected));
            Mvx.RegisterSingleton(Outside<IServiceAuthenticator>.With(Unexpected));
            Mvx.RegisterSingleton(Outside<IMvxWebBrowserTask>.With(Unexpected));
        }

        private static object Unexpected(string name, object[] args = null) => throw new InvalidOperationException(name + " was not expected");

        /// <summary>The app's link to the speakers: each speaker answers a command with the message its reply becomes.</summary>
        private object SpeakerLink(string name, object[] args)
        {
            switch (name)
            {
                case "get_Devices":
                    return new ObservableCollection<AudioDeviceBase>(_speakers.Keys);
                case "GetDevicesExcept":
                    return _speakers.Keys.Where(d => d.Id != (string)args[0]).ToArray();
                case "Initialise":
                case "RequestMissingDeviceSettings":
                    return null;
                case "SendCommand":
                    var device = (AudioDevice)args[1];
                    if (device == null || !_speakers.TryGetValue(device, out var speaker))
                        return null;
                    MvxMessage reply = args[0] is GetPlayDataCommand && speaker.PlayData != null ? new PlayDataMessage(this, device, speaker.PlayData)
                        : args[0] is GetPlayStateDeviceCommand ? new PlayStateChangedMessage(this, device, speaker.PlayState) : null;
                    var messenger = Mvx.Resolve<IMvxMessenger>();
                    lock (_speakers)
                    {
                        // One reply after another, each a network round trip later, as the receive loop delivers them.
                        if (reply != null)
                            _replies = _replies.ContinueWith(_ => { Thread.Sleep(10); messenger.Publish(reply); }, TaskScheduler.Default);
                    }
                    return null;
            }
            return Unexpected(name);
        }

        private AudioDevice AddSpeaker(string name, string playData, int playState)
        {
            var device = new AudioDevice(name, "2c4d79" + _speakers.Count, "127.0.0." + (2 + _speakers.Count), 7777);
            _speakers[device] = new Speaker { PlayData = playData, PlayState = playState };
            return device;
        }

        private static PresetInfo Preset(int slot, string stationId) =>
            new PresetInfo { PresetId = slot, ChannelType = PresetInfo.DefaultChannelType, StationId = stationId };

        private static IEnumerable<string> Texts(IFtuState chat) => chat.CompletedSteps.Where(s => !s.IsWaiting).Select(s => s.ProgressText).ToList();

        /// <summary>Taps the chat button with this text once it is offered.</summary>
        private static async Task Answer(IFtuState chat, string text)
        {
            await Until(() => chat.AvailableActions.Any(a => a.Text == text), "the choice " + text);
            chat.AvailableActions.First(a => a.Text == text).Command.Execute();
        }

        private static async Task Until(Func<bool> condition, string what)
        {
            var deadline = DateTime.UtcNow + Patience;
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "Timed out waiting for " + what);
                await Task.Delay(20);
            }
        }

        private class Speaker
        {
            public string PlayData { get; set; }
            public int PlayState { get; set; }
        }

        /// <summary>The phone's string resources: each text is its key.</summary>
        private class KeyStrings : IStringLoader
        {
            public string GetString(string key) => key;
        }
    }

    /// <summary>An outside party behind interface <typeparamref name="T"/>: every call goes to one answer; events are accepted.</summary>
    public class Outside<T> : DispatchProxy where T : class
    {
        private Func<string, object[], object> _answer;

        /// <summary>Makes the party; <paramref name="answer"/> gets each call's member name and arguments.</summary>
        public static T With(Func<string, object[], object> answer)
        {
            var party = Create<T, Outside<T>>();
            ((Outside<T>)(object)party)._answer = answer;
            return party;
        }

        protected override object Invoke(MethodInfo method, object[] args) =>
            method.Name.StartsWith("add_") || method.Name.StartsWith("remove_") ? null : _answer(method.Name, args);
    }

    /// <summary>The maker's cloud: an HTTP server on 127.0.0.1 answering GETs from a table of paths (404 otherwise).</summary>
    public sealed class LocalCloud : IApiConstants, IHttpClientFactory, IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>Starts serving on a free port.</summary>
        public LocalCloud()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            BaseApiUrl = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}/";
            probe.Stop();
            _listener.Prefixes.Add(BaseApiUrl);
            _listener.Start();
            Task.Run(Serve);
        }

        /// <summary>JSON bodies by path and query.</summary>
        public ConcurrentDictionary<string, string> Routes { get; } = new ConcurrentDictionary<string, string>();

        /// <summary>Status codes by path and query, for answers other than 200 and 404.</summary>
        public ConcurrentDictionary<string, int> Statuses { get; } = new ConcurrentDictionary<string, int>();

        /// <summary>The paths and queries asked for.</summary>
        public ConcurrentQueue<string> Requests { get; } = new ConcurrentQueue<string>();

        /// <inheritdoc />
        public string BaseApiUrl { get; }

        /// <inheritdoc />
        public string ClientId => "test-client";

        /// <inheritdoc />
        public string ClientSecret => "test-secret";

        /// <inheritdoc />
        public HttpClient CreateClient() => new HttpClient();

        /// <summary>Stops serving: the cloud becomes unreachable.</summary>
        public void Dispose()
        {
            if (_listener.IsListening)
                _listener.Close();
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (!_listener.IsListening)
                {
                    return;
                }

                var path = context.Request.Url.PathAndQuery;
                Requests.Enqueue(path);
                var known = Routes.TryGetValue(path, out var body);
                var bytes = Encoding.UTF8.GetBytes(known ? body : "{\"error\":\"not_found\"}");
                context.Response.StatusCode = Statuses.TryGetValue(path, out var status) ? status : known ? 200 : 404;
                context.Response.ContentType = "application/json";
                await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }
    }
}
