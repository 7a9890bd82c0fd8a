/*
 * Drives the app end to end through a text-screen session: each test signs up or signs in, then
 * moves through the setup chat by waiting for screen text with Until and acting with Do. Chat
 * buttons are read from the "ftu_action Button" lines (Actions) and tapped by their position in
 * flex_layout (Answer), while list rows are found by the "[n]" prefix above a matching line
 * (Index). NewUser, ToProfileStage and NewSpeakerJoinsHomeNet build on one another so tests start
 * at a known chat stage. Outcomes are checked on the screen, in the speaker's log and in the
 * cloud's accounts.json, read back through Account.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// First-time setup: the setup chat (FtuHomeView) a new account gets and the speaker Wi-Fi jobs, run through
    /// stubs/Android.Host against the cloud stand-in and stand-in speakers on 127.0.0.30-39.
    /// </summary>
    [Collection("App")]
    public sealed class SetupJobsTests
    {
        /// <summary>
        /// Passed as --networks to every speaker process started here: entries are split by ';' and
        /// fields by '|' (name, capabilities, password). HomeNet's password matches the one the
        /// first caller of NewSpeakerJoinsHomeNet types, so "wrongpw" cannot join it.
        /// </summary>
        private const string SpeakerNetworks = "HomeNet|[WPA2-PSK-CCMP][ESS]|secret123;Cafe|[ESS]|";
        private readonly CloudServer _cloud;

        /// <summary>
        /// The cloud fixture comes from the "App" collection, so every test here shares the same
        /// running cloud.
        /// </summary>
        public SetupJobsTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void AnInterruptedSetupChatResumesAtItsStageAndSkipLeadsHome()
        {
            string data = Directory.CreateTempSubdirectory("raldalia-ftu").FullName;
            // Both sessions get the same RALDALIA_DATA_DIR, which is what lets the second start
            // read the chat stage the first one stored.
            var settings = new Dictionary<string, string> { ["RALDALIA_DATA_DIR"] = data };
            // Disposing this session once the trial question shows stands in for the user leaving
            // the chat midway.
            using (var app = NewUser(out _, settings))
            {
                Answer(app, "NO THANKS");
                app.Until(s => Actions(s).Contains("SIGN UP FOR A FREE TRIAL"));
            }

            using (var app = AppSession.Start(_cloud, settings))
            {
                // Both conditions are required: reopening on FtuHomeView without the trial button
                // would mean the chat restarted instead of resuming.
                app.Until(s => s.Contains("== FtuHomeView") && Actions(s).Contains("SIGN UP FOR A FREE TRIAL"));
                app.Do("tap skip_button");
                app.Until(s => s.Contains("== MainContainerView"));
            }

            Directory.Delete(data, true);
        }

        [Fact]
        public void SayingYesToMarketingEmailsRecordsTheConsent()
        {
            using var app = NewUser(out string email);
            Assert.Contains("Would you like to be kept up to date with news and music updates from Raldalia?", app.Screen);

            Answer(app, "YES");

            app.Until(s => Actions(s).Contains("SIGN UP FOR A FREE TRIAL"));
            // The (bool?) cast turns a missing CrmEmailAllowed into null, which fails Assert.True
            // instead of throwing.
            Assert.True((bool?)Account(email)["CrmEmailAllowed"]);
        }

        [Fact]
        public void TakingTheTrialOpensItsPageAndSigningInToTheServiceLinksIt()
        {
            using var app = NewUser(out string email);
            Answer(app, "NO THANKS");

            // Answer returns the screen right after the tap, which is where the opened VIEW intent
            // for the trial page is reported.
            string screen = Answer(app, "SIGN UP FOR A FREE TRIAL");

            Assert.Contains("! opened android.intent.action.VIEW " + _cloud.Url + "/v1/services/melodia/trial", screen);
            app.Until(s => s.Contains("You're taking out one of the following services: Melodia") && Actions(s).Contains("Melodia"));
            Answer(app, "Melodia");
            app.Until(s => s.Contains("== ServiceAuthenticatorActivity") && s.Contains("username EditText"));
            app.Do("type username ann");
            app.Do("type password pw");
            app.Do("tap submit");
            app.Until(s => s.Contains("== FtuHomeView") && s.Contains("Linked Melodia service"));
            Assert.Contains("melodia", Account(email)["Services"].Values<string>());
        }

        [Fact]
        public void ArtistsPickedDuringSetupShowTheirGenresInTheChat()
        {
            using var app = NewUser(out string email);
            ToProfileStage(app);

            // Row 0 of the artist list is picked, and the screen returned by Do confirms it is The
            // Paper Lanterns.
            Assert.Contains("title TextView \"The Paper Lanterns\"", app.Do("item layout_personalisation_artist_recycler 0"));
            app.Do("tap done_button");

            string screen = app.Until(s => s.Contains("== FtuHomeView") && s.Contains("genre_recycler"));
            Assert.Contains("your music profile is complete", screen);
            Assert.Contains("title TextView \"Folk\"", screen);
            Assert.Contains("title TextView \"Pop\"", screen);
        }

        [Fact]
        public void ANewSpeakerInSetupModeIsPutOnTheHomeWifi()
        {
            // The tuple is split into two using variables so both the app session and the speaker
            // process are disposed when the test ends.
            var (app, speaker) = NewSpeakerJoinsHomeNet("127.0.0.31", "secret123");
            using var session = app;
            using var device = speaker;

            // The second argument lengthens the wait, since the speaker has to leave setup mode
            // and join HomeNet first.
            app.Until(s => s.Contains("Switched to network HomeNet.") && Actions(s).Contains("Continue"), 70);
            // This log line shows the speaker restarted in normal mode on HomeNet, not just that
            // the chat reported success.
            Assert.Contains("up on 127.0.0.31:7777 (+3334) in normal mode, Wi-Fi 'HomeNet'", speaker.Log);
            Answer(app, "Continue");
            app.Until(s => s.Contains("== MainContainerView"));
        }

        [Fact]
        public void WithAirplaneModeOnTheSearchWaitsUntilTheUserGoesOnWithoutFixingIt()
        {
            // The scan lists a setup-mode access point, but no speaker process is started, so only
            // airplane mode decides what the search does.
            using var app = NewUser(out _, new Dictionary<string, string>
            {
                ["RALDALIA_SETTING_airplane_mode_on"] = "1",
                ["RALDALIA_WIFI_NETWORKS"] = "HomeNet:WPA2:-50;Den_0903134:OPEN:-40:2C:4D:79:00:01:34",
                ["RALDALIA_WIFI_CURRENT"] = "HomeNet",
            });
            ToProfileStage(app);
            app.Do("back");
            app.Do("tap negative");
            Answer(app, "YES");
            Answer(app, "More info");
            app.Until(s => s.Contains("air playmode") && Actions(s).Contains("Skip to new user screens"));
            app.Do("wait 2");
            // After the wait the search text is still absent, showing the search stays paused
            // until the user moves on.
            Assert.DoesNotContain("Searching ...", app.Screen);

            Answer(app, "Skip to new user screens");
            // Skipping past the airplane-mode prompt leads on to the Wi-Fi list with HomeNet.
            app.Until(s => s.Contains("title TextView \"HomeNet\""), 40);
        }

        [Fact]
        public void AWrongWifiPasswordLeavesTheSpeakerInSetupModeAndOffersARetry()
        {
            var (app, speaker) = NewSpeakerJoinsHomeNet("127.0.0.33", "wrongpw");
            using var session = app;
            using var device = speaker;

            // The speaker rejects "wrongpw", and the chat offers YES to try again instead of
            // moving on.
            app.Until(s => s.Contains("Unable to connect to network") && Actions(s).Contains("YES"), 90);
            Assert.Contains("(wrong password: cannot join)", speaker.Log);
            // No normal-mode line means the speaker stayed in setup mode after the failed join.
            Assert.DoesNotContain("in normal mode", speaker.Log);
        }

        [Fact]
        public void ASpeakerIsMovedToAnotherWifiFromItsSettings()
        {
            string email = CloudServer.NewEmail("wifi");
            _cloud.Register(email);
            // Unlike the setup tests, the speaker starts without --setup, already on HomeNet, so
            // it is found as an existing Attic speaker.
            using var speaker = SpeakerProcess.Start("127.0.0.32", "Attic_0903132", "--ssid", "HomeNet", "--firmware", "351", "--networks", SpeakerNetworks);
            using var app = AppSession.SignedIn(_cloud, email, settings: new Dictionary<string, string>
            {
                ["RALDALIA_WIFI_NETWORKS"] = "HomeNet:WPA2:-50;Cafe:OPEN:-70",
                ["RALDALIA_WIFI_CURRENT"] = "HomeNet",
            });
            app.Do("tap menu_button");
            // Row positions are looked up on the current screen with Index rather than fixed, so
            // menu or list order can change without breaking the test.
            app.Do("item recyclerview " + Index(app.Screen, "\"Speakers\""));
            app.Until(s => s.Contains("title TextView \"Attic\""));
            app.Do("item recycler " + Index(app.Screen, "\"Attic\""));
            app.Until(s => s.Contains("== SoundSettingsView") && s.Contains("text TextView \"HomeNet\""));

            // Tapping the row that shows the current network opens the chat for changing it.
            app.Do("item recycler " + Index(app.Screen, "text TextView \"HomeNet\""));
            Answer(app, "Continue");
            app.Until(s => s.Contains("wifi_networks") && s.Contains("title TextView \"Cafe\""));
            app.Do("item wifi_networks " + Index(app.Screen, "\"Cafe\""));

            app.Until(s => s.Contains("Finish Chat") && Actions(s).Contains("Continue"));
            Answer(app, "Continue");
            app.Until(s => s.Contains("== SpeakerSelectionView") && s.Contains("title TextView \"Attic\""));
            // The speaker log confirms it came back in normal mode on Cafe.
            Assert.Contains("up on 127.0.0.32:7777 (+3334) in normal mode, Wi-Fi 'Cafe'", speaker.Log);
        }

        /// <summary>Signs up a new account on the login screen: the setup chat opens with the marketing question.</summary>
        private AppSession NewUser(out string email, IDictionary<string, string> settings = null)
        {
            email = CloudServer.NewEmail("ftu");
            var app = AppSession.Start(_cloud, settings);
            // The session is disposed here on failure because the caller never receives it and
            // could not dispose it.
            try
            {
                app.Until(s => s.Contains("== LoginView"));
                app.Do("tap terms_checkbox");
                app.Do("type name Ann Lee");
                app.Do("type email " + email);
                app.Do("type password secret123");
                app.Do("tap submit_button");
                app.Until(s => s.Contains("== FtuHomeView") && Actions(s).Contains("YES"));
                return app;
            }
            catch
            {
                app.Dispose();
                throw;
            }
        }

        /// <summary>
        /// A new account declines the chat up to the speaker stage, a speaker in setup mode (AP "Den_0903130") is turned on,
        /// found, and HomeNet is picked for it with the password typed in the chat.
        /// </summary>
        private (AppSession App, SpeakerProcess Speaker) NewSpeakerJoinsHomeNet(string address, string password)
        {
            // RALDALIA_SETUP_ADDRESS matches the speaker's --setup-address, and Den_0903130 in the
            // phone's scan matches the name the speaker is started with.
            var app = NewUser(out _, new Dictionary<string, string>
            {
                ["RALDALIA_SETUP_ADDRESS"] = "127.0.0.39",
                ["RALDALIA_WIFI_NETWORKS"] = "HomeNet:WPA2:-50;Cafe:OPEN:-70;Den_0903130:OPEN:-40:2C:4D:79:00:01:30",
                ["RALDALIA_WIFI_CURRENT"] = "HomeNet",
            });
            SpeakerProcess speaker = null;
            try
            {
                ToProfileStage(app);
                // Going back from the artist picker and declining skips the profile stage and
                // moves the chat to the speaker question.
                app.Do("back");
                app.Do("tap negative");
                app.Until(s => s.Contains("set up the speakers") && Actions(s).Contains("YES"));
                // The speaker is started only once the speaker question shows, just before the
                // user says YES.
                speaker = SpeakerProcess.Start(address, "Den_0903130", "--setup", "--setup-address", "127.0.0.39", "--firmware", "351", "--networks", SpeakerNetworks);
                Answer(app, "YES");
                Answer(app, "More info");
                app.Until(s => s.Contains("title TextView \"HomeNet\""), 40);
                app.Do("item wifi_networks " + Index(app.Screen, "\"HomeNet\""));
                app.Until(s => s.Contains("ftu_input EditText"));
                app.Do("type ftu_input " + password);
                app.Do("enter ftu_input");
                return (app, speaker);
            }
            catch
            {
                // The speaker is still null if the failure came before it was started.
                speaker?.Dispose();
                app.Dispose();
                throw;
            }
        }

        /// <summary>Declines marketing, the trial and the services: the artist picker of the profile stage opens.</summary>
        private static void ToProfileStage(AppSession app)
        {
            Answer(app, "NO THANKS");
            Answer(app, "No I'll Do It Later");
            app.Until(s => Actions(s).Contains("Melodia"));
            Answer(app, "No I'll Do It Later");
            app.Until(s => s.Contains("== ArtistSelectionView") && s.Contains("\"The Paper Lanterns\""));
        }

        /// <summary>Taps the chat's action button with the text, once it is shown.</summary>
        private static string Answer(AppSession app, string text)
        {
            // Waiting first ensures the button exists, so IndexOf below never returns -1 for a
            // button that has not appeared yet.
            app.Until(s => Actions(s).Contains(text));
            // Relies on the ftu_action lines listing the buttons in flex_layout order; if the same
            // text appears twice, the first one is tapped.
            return app.Do("item flex_layout " + Actions(app.Screen).IndexOf(text));
        }

        /// <summary>
        /// Multiline regex: captures the quoted label of each ftu_action Button line, in screen
        /// order.
        /// </summary>
        private static List<string> Actions(string screen) =>
            Regex.Matches(screen, @"(?m)^\s*ftu_action Button ""(.*)""").Select(m => m.Groups[1].Value).ToList();

        /// <summary>The list position ("[n]") of the row holding the text.</summary>
        private static int Index(string screen, string text)
        {
            var lines = screen.Split('\n');
            // Starts at the first line containing the text and walks upward to the nearest "[n]"
            // line, so a "[2]" line followed by an indented title "Attic" line gives 2; if no line
            // matches, FindIndex returns -1 and the loop never runs.
            for (int i = Array.FindIndex(lines, l => l.Contains(text)); i >= 0; i--)
            {
                var match = Regex.Match(lines[i], @"^\s*\[(\d+)\]");
                if (match.Success)
                {
                    return int.Parse(match.Groups[1].Value);
                }
            }

            // The exception carries the whole screen so a failed lookup shows what was actually
            // displayed.
            throw new InvalidOperationException($"no row with {text} on the screen:\n{screen}");
        }

        /// <summary>The account as the cloud stand-in keeps it.</summary>
        private JToken Account(string email) =>
            JObject.Parse(File.ReadAllText(Path.Combine(_cloud.DataDir, "cloud", "accounts.json")))["Users"].First(u => (string)u["Email"] == email);
    }
}
