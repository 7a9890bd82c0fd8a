/*
 * Drives the running app through AppSession text commands such as "tap", "item", "back" and
 * "background". It reads the screen as a text dump, where each line holds an id, a widget type and
 * a quoted text, and list rows are marked "[n]". All tests share one CloudServer through the "App"
 * collection, so each test registers its own account with NewEmail and filters the cloud's output
 * lines by that account's user id. Background jobs are judged by those lines and by files the
 * cloud writes under DataDir. The helpers chain as follows: SignedIn registers an account, UserId
 * reads the account's id from the cloud's output, Menu opens an entry by title, and Items turns a
 * list in the dump into titles by position.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The menu jobs (main menu, help, about, vendor site, speaker registration) and the background jobs (speakers
    /// registered with the cloud, firmware prompt, last speaker at launch, language change, analytics, suspend/resume), run through the program as it runs; background jobs are judged by what reaches
    /// the cloud stand-in.
    /// </summary>
    [Collection("App")]
    public sealed class MenuAndBackgroundJobsTests
    {
        /// <summary>
        /// Shared by every test in the collection and never reset between tests, so any check on
        /// its lines or files must be narrowed to this test's user id.
        /// </summary>
        private readonly CloudServer _cloud;

        public MenuAndBackgroundJobsTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void MenuListsItsEntriesAndSpeakersOpensTheSpeakerList()
        {
            // The session is disposed when the test ends, which closes the app.
            using var app = SignedIn(out _);

            app.Do("tap menu_button");
            // Until returns the screen text that met the condition, so the other entries are
            // checked on that same dump.
            string menu = app.Until(s => s.Contains("title TextView \"Speakers\""));
            Assert.Contains("title TextView \"Profiles\"", menu);
            Assert.Contains("title TextView \"Help\"", menu);

            // Do returns the screen after the command; index 2 is the Speakers entry, as the
            // assertions below require.
            string screen = app.Do("item recyclerview 2");

            Assert.Contains("== SpeakerSelectionView", screen);
            Assert.Contains("add_speaker_button Button \"REGISTER A SPEAKER\"", screen);
            // Profiles being gone shows the menu closed when the new screen opened.
            Assert.DoesNotContain("title TextView \"Profiles\"", screen);
        }

        [Fact]
        public void HelpListsTheCloudsQuestionsShowsAnAnswerAndLeadsToTheSupportSite()
        {
            using var app = Menu(SignedIn(out _), "Help");
            app.Until(s => s.Contains("== SupportView") && s.Contains("How do I add a new speaker?"));

            string answer = app.Do("item recyclerview 1");
            Assert.Contains("== SupportQuestionView", answer);
            Assert.Contains("Plug the speaker in, open Raldalia and follow the setup chat.", answer);

            // Back returns to the question list, where index 7 is the entry expected to open the
            // support site.
            app.Do("back");
            string last = app.Do("item recyclerview 7");
            Assert.Contains("! opened android.intent.action.VIEW https://www.speaker-support.example/support", last);
        }

        [Fact]
        public void AboutShowsTheVersionTermsAndLicencesAndSendsTheLogToTheCloud()
        {
            using var app = Menu(SignedIn(out string userId), "Raldalia");
            string about = app.Until(s => s.Contains("== AboutView") && s.Contains("Send Raldalia Connect logs"));
            Assert.Contains("title TextView \"Version 1.0\"", about);
            Assert.Contains($"user_id TextView \"{userId}\"", about);

            // The About screen's list is named "recycler", not "recyclerview" as in the main menu.
            Assert.Contains($"! opened android.intent.action.VIEW {_cloud.Url}/v1/documents/raldalia/terms", app.Do("item recycler 1"));

            app.Do("item recycler 3");
            app.Until(s => s.Contains("== ThirdPartySoftwareView") && s.Contains("\"Picasso - Apache License 2.0\""));
            app.Do("back");

            app.Do("item recycler 4");
            app.Until(s => s.Contains($"dialog \"APP DIAGNOSTICS\": \"Thank you. Raldalia Connect log sent: {userId}\""));
            // The cloud stores a sent log as cloud/logs/<userId>.log under its DataDir, so reading
            // that file proves the upload reached it.
            string log = File.ReadAllText(Path.Combine(_cloud.DataDir, "cloud", "logs", userId + ".log"));
            Assert.Contains("Screen shown: AboutViewModel", log);
        }

        [Fact]
        public void TheVendorLinkOpensTheSiteOfThePhonesLanguageAndKeepsTheMenuOpen()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            // LANG and LC_ALL are both set to German, and the link is expected to open the German
            // vendor site.
            using var app = AppSession.SignedIn(_cloud, email, settings: new Dictionary<string, string> { ["LANG"] = "de_DE.UTF-8", ["LC_ALL"] = "de_DE.UTF-8" });
            app.Do("tap menu_button");
            app.Until(s => s.Contains("Need help connecting your speaker?"));

            string screen = app.Do("item recyclerview 6");

            Assert.Contains("! opened android.intent.action.VIEW https://de.vendor.example/", screen);
            // The menu's own entry is still on the screen after the link opens.
            Assert.Contains("title TextView \"Need help connecting your speaker?\"", screen);
        }

        [Fact]
        public void ANearbySpeakerIsRegisteredToTheAccountThenReleased()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.80", "Attic_0903180", "--id", "2c4d79000080");
            using var app = Menu(SignedIn(out string userId), "Move them");
            app.Until(s => s.Contains("== RegisterProductsView") && s.Contains("title TextView \"Attic\""), 30);
            // The row is looked up by title rather than by a fixed position.
            int index = Items(app.Screen, "deviceSelectionList").IndexOf("Attic");
            app.Do($"item deviceSelectionList {index}");
            Assert.Contains("register_button Button \"Register your speaker to start\"", app.Screen);

            // The same button registers and releases: after registering, its text becomes "START",
            // and a second tap sends the DELETE.
            app.Do("tap register_button");
            app.Until(s => s.Contains("register_button Button \"START\""));
            Assert.NotNull(_cloud.Process.WaitFor(l => l.Contains("PUT /v1/user/devices/owner/2C:4D:79:00:00:80 -> 200") && l.Contains(userId), 10));

            app.Do("tap register_button");
            app.Until(s => s.Contains("register_button Button \"Register your speaker to start\""));
            Assert.NotNull(_cloud.Process.WaitFor(l => l.Contains("DELETE /v1/user/devices/owner/2C:4D:79:00:00:80 -> 200") && l.Contains(userId), 10));
        }

        [Fact]
        public void ASpeakerFoundOnTheNetworkIsRegisteredWithTheCloud()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.81", "Porch_0903181", "--id", "2c4d79000081");
            using var app = SignedIn(out string userId);

            // The network job runs on its own after sign-in, so the test only waits for the PUT,
            // which may take up to the 40 given to WaitFor.
            string line = _cloud.Process.WaitFor(l => l.Contains("PUT /v1/user/devices/2C:4D:79:00:00:81 -> 200") && l.Contains(userId), 40);

            Assert.True(line != null, "the speaker was not registered:\n" + speaker.Log);
            // The cloud keeps the id in lower case with colons in accounts.json.
            Assert.Contains("\"2c:4d:79:00:00:81\"", File.ReadAllText(Path.Combine(_cloud.DataDir, "cloud", "accounts.json")));
        }

        [Fact]
        public void AnalyticsOfTheLaunchAreBatchedToTheCloud()
        {
            using var app = SignedIn(out string userId);

            Assert.NotNull(_cloud.Process.WaitFor(l => l.Contains("POST /v1/analytics/events -> 200") && l.Contains(userId), 60));
            // analytics.jsonl holds events from every account, so only this user's lines are
            // searched.
            var events = File.ReadAllLines(Path.Combine(_cloud.DataDir, "cloud", "analytics.jsonl")).Where(l => l.Contains($"\"user\":\"{userId}\""));
            Assert.Contains(events, l => l.Contains("\"event_type\":\"AppStarted\""));
        }

        [Fact]
        public void BackFromTheBackgroundTheAppNoticesASpeakerSwitchedOff()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.82", "Pantry_0903182");
            using var app = Menu(SignedIn(out _), "Speakers");
            app.Until(s => s.Contains("== SpeakerSelectionView") && s.Contains("title TextView \"Pantry\""), 30);

            // The app is sent to the background with the speaker still listed; the speaker is
            // stopped only after that.
            Assert.Contains("title TextView \"Pantry\"", app.Do("background 3"));
            speaker.Stop();

            app.Until(s => s.Contains("== SpeakerSelectionView") && !s.Contains("title TextView \"Pantry\""), 45);
        }

        [Fact]
        public void AfterThePhonesLanguageChangesCachedContentIsFetchedAgain()
        {
            // A data directory of the test's own keeps the signed-in state between the sessions
            // below; it is deleted at the end.
            string dataDir = Directory.CreateTempSubdirectory("raldalia-g").FullName;
            var settings = new Dictionary<string, string> { ["RALDALIA_DATA_DIR"] = dataDir, ["LC_ALL"] = "en_GB.UTF-8" };
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            string userId = UserId(email);
            // The first session only signs in and closes; `first` marks where the cloud's lines
            // stood, so later checks look only at newer lines.
            AppSession.SignedIn(_cloud, email, settings: settings).Dispose();
            int first = _cloud.Process.Lines.Count;
            // A plain relaunch with the same settings is also expected to fetch the taste profile,
            // which sets the baseline before the locale changes.
            using (var again = AppSession.Start(_cloud, settings))
            {
                again.Until(_ => Fetched(first), 20);
            }

            int from = _cloud.Process.Lines.Count;
            // The same dictionary is reused, so only LC_ALL differs for the next launch.
            settings["LC_ALL"] = "de_DE.UTF-8";
            using (var app = AppSession.Start(_cloud, settings))
            {
                app.Until(_ => Fetched(from), 20);
                Assert.Contains("== MainContainerView", app.Screen);
            }

            Directory.Delete(dataDir, true);

            // Looks only at lines after the given index and only at this user's, since the cloud
            // log holds every test's requests.
            bool Fetched(int after) => _cloud.Process.Lines.Skip(after).Any(l => l.Contains("GET /v1/user/tasteprofile -> 200") && l.Contains(userId));
        }

        [Fact]
        public void AtLaunchTheLastUsedSpeakerStillPlayingIsShownInTheMiniPlayer()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.83", "Kitchen_0903183", "--api-url", _cloud.Url);
            string dataDir = Directory.CreateTempSubdirectory("raldalia-h").FullName;
            var settings = new Dictionary<string, string> { ["RALDALIA_DATA_DIR"] = dataDir };
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            using (var first = AppSession.SignedIn(_cloud, email, settings: settings))
            {
                // Playing is attempted only once the app has asked the speaker for its play data.
                first.Until(_ => speaker.Log.Contains("<- Get PlayData"), 30);
                first.Do("item rvRadio 0");
                first.Until(s => s.Contains("== RadioDetailsView") && s.Contains("play_button"));
                first.Do("tap play_button");
                first.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"));
            }

            // The second launch reuses the data directory and does not sign in again, so the mini
            // player must fill from what the first session left.
            using (var app = AppSession.Start(_cloud, settings))
            {
                app.Until(s => s.Contains("== MainContainerView"));
                string player = AppSession.Block(app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"), 30), "miniPlayerContainer");
                Assert.Contains("Harbour FM", player);
            }

            Directory.Delete(dataDir, true);
        }

        [Fact]
        public void SpeakersUpAtLaunchWithNewFirmwareOnTheCloudAreNamedInTheUpdatePromptAndUpdated()
        {
            // Loft, Hall and Study start at 350 and Den at 351; the prompt is expected to name
            // only Loft and Hall.
            using var loft = SpeakerProcess.Start("127.0.0.84", "Loft_0903184", "--firmware", "350");
            using var hall = SpeakerProcess.Start("127.0.0.85", "Hall_0903185", "--firmware", "350");
            using var den = SpeakerProcess.Start("127.0.0.86", "Den_0903186", "--firmware", "351");
            using var study = SpeakerProcess.Start("127.0.0.87", "Study_0905187", "--firmware", "350");
            using var app = SignedIn(out _);

            app.Until(s => s.Contains("dialog \"NEW UPDATE AVAILABLE\""), 60);
            // The regex requires the dialog's quoted text to be exactly these two names, in either
            // order.
            Assert.Matches("\"(Loft, Hall|Hall, Loft)\"", app.Line("dialog"));

            app.Do("tap positive");
            app.Until(s => s.Contains("Your speakers are updated"), 60);
            // Only Loft and Hall are checked for going from 350 to 351.
            Assert.All(new[] { loft, hall }, s => Assert.Contains("state firmware: 350 -> 351", s.Log));
        }

        /// <summary>Registers a new account and signs in with it; gives back the cloud's user id.</summary>
        private AppSession SignedIn(out string userId)
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            // UserId must run after Register, since it waits for the line the cloud prints when it
            // creates the account.
            userId = UserId(email);
            return AppSession.SignedIn(_cloud, email);
        }

        /// <summary>The cloud's user id of the account, from the line it printed when it made the account.</summary>
        private string UserId(string email)
        {
            // The ordinal EndsWith ties the line to this email only; WaitFor returns null if no
            // such line appears within 10.
            string line = _cloud.Process.WaitFor(l => l.EndsWith(" created for " + email, System.StringComparison.Ordinal), 10);
            Assert.True(line != null, "the cloud printed no new account for " + email);
            // Takes the non-space token after "account", e.g. "account u42 created for a@b" gives
            // "u42".
            return Regex.Match(line, @"account (\S+) created").Groups[1].Value;
        }

        /// <summary>Opens the main menu and taps the entry with the title.</summary>
        private static AppSession Menu(AppSession app, string title)
        {
            app.Do("tap menu_button");
            app.Until(s => s.Contains($"title TextView \"{title}\""));
            // The entry's position is looked up in the menu's list; a missing title would give
            // IndexOf's -1.
            app.Do($"item recyclerview {Items(app.Screen, "recyclerview").IndexOf(title)}");
            return app;
        }

        /// <summary>The titles of the list's items, in order (the first title under each item).</summary>
        private static List<string> Items(string screen, string list)
        {
            // Skips to the list's header line, "<list> MvxRecyclerView" after leading spaces; an
            // absent list leaves nothing.
            var lines = screen.Split('\n').SkipWhile(l => !l.TrimStart().StartsWith(list + " MvxRecyclerView")).ToList();
            // The header's indentation, which is 0 when the list is absent.
            int depth = lines.Count == 0 ? 0 : lines[0].Length - lines[0].TrimStart().Length;
            var titles = new List<string>();
            // Only lines indented deeper than the header belong to the list; the first shallower
            // line ends it.
            foreach (string line in lines.Skip(1).TakeWhile(l => l.Length - l.TrimStart().Length > depth))
            {
                var title = Regex.Match(line, @"title TextView ""([^""]*)""");
                // Each "[n]" row starts a new slot, set to null, so positions match the rows'
                // indices even for rows with no title.
                if (Regex.IsMatch(line, @"^\s*\[\d+\]"))
                {
                    titles.Add(null);
                }

                // Only the first title inside a row fills its slot; later titles see a non-null
                // slot and are ignored. For example, "[0]" followed by title "Attic" gives
                // ["Attic"].
                if (title.Success && titles.Count > 0 && titles[^1] == null)
                {
                    titles[^1] = title.Groups[1].Value;
                }
            }

            return titles;
        }
    }
}
