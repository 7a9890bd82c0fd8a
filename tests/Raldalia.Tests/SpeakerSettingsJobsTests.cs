using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// Speaker settings, through the program as it runs: signed in, Menu → Speakers, against stand-in speakers
    /// on 127.0.0.60-69. Each job's result is read from the speaker's log (its state changes) and the screen.
    /// </summary>
    [Collection("App")]
    public sealed class SpeakerSettingsJobsTests
    {
        /// <summary>
        /// Comes from the "App" collection through the constructor. Each session registers a new
        /// account on it.
        /// </summary>
        private readonly CloudServer _cloud;

        public SpeakerSettingsJobsTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void SpeakersScreenListsEverySpeakerAndOffersGrouping()
        {
            using var kitchen = SpeakerProcess.Start("127.0.0.60", "Kitchen_0905160");
            using var lounge = SpeakerProcess.Start("127.0.0.61", "Lounge_0905161");
            using var app = Speakers("Kitchen", "Lounge");

            // With two speakers listed, the group button must not be marked disabled.
            Assert.DoesNotContain("disabled", app.Line("group_button"));
        }

        [Fact]
        public void RenamingASpeakerRenamesItOnTheSpeakerAndInTheList()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.62", "Study_0905162");
            using var app = Settings("Study");

            // Cancelling first and then reopening checks that the cancelled dialog still offers
            // the current name and sent nothing.
            app.Do("tap rename_button");
            app.Do("tap negative");
            app.Do("tap rename_button");
            Assert.Contains("Input EditText \"Study\"", app.Screen);
            app.Do("type Input Den");
            app.Do("tap positive");
            app.Until(s => app.Line("title") == "title TextView \"Den\"");
            app.Do("back");

            app.Until(s => s.Contains("== SpeakerSelectionView") && s.Contains("title TextView \"Den\""));
            Assert.Contains("state name: Study -> Den", speaker.Log);
            // Exactly one Set Name: the cancelled dialog sent none, and the confirmed rename sent
            // one.
            Assert.Single(Regex.Matches(speaker.Log, @"<- Set Name"));
        }

        [Fact]
        public void ChoosingAnotherEqSetsItOnTheSpeakerAndTheSettingsRowShowsIt()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.63", "Study_0905163");
            using var app = Settings("Study");

            // Row 1 opens the EQ page; item 2 there is logged by the speaker as eq 2 and shown in
            // the row as SPEECH.
            Pick(app, 1, "== EQSettingsView", "recycler 2");

            Until(speaker, "state eq: 0 -> 2");
            app.Until(s => Row(s, "EQUALIZER") == "SPEECH");
        }

        [Fact]
        public void MovingTheBassAndTrebleSliderSetsBothOnTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.64", "Study_0905164");
            using var app = Settings("Study");
            app.Do("item recycler 2");
            app.Until(s => s.Contains("== TrebleAndBassSettingsView"));

            // The slider move takes treble and bass each from 6 to 9, and both are waited for
            // separately.
            app.Do("slide Slider_TrebleAndBass 0.25 -0.25");

            Until(speaker, "state treble: 6 -> 9");
            Until(speaker, "state bass: 6 -> 9");
        }

        [Fact]
        public void SwitchingAdaptiveLoudnessOffSetsItOnTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.65", "Study_0905165");
            using var app = Settings("Study");

            // On the loudness page item 1 gives loudness 0, which the row shows as Off.
            Pick(app, 3, "== LoudnessSettingsView", "RecyclerView 1");

            Until(speaker, "state loudness: 1 -> 0");
            app.Until(s => Row(s, "ADAPTIVE LOUDNESS") == "Off");
        }

        [Fact]
        public void TurningAdaptivePositionOffSetsItOnTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.66", "Study_0905166");
            using var app = Settings("Study");

            // Item 1 on the position page takes position from 3 to 0, shown as No.
            Pick(app, 4, "== PositionSettingsView", "RecyclerView 1");

            Until(speaker, "state position: 3 -> 0");
            app.Until(s => Row(s, "ADAPTIVE POSITION") == "No");
        }

        [Fact]
        public void ChoosingTheHighestLedBrightnessSetsItOnTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.67", "Study_0905167");
            using var app = Settings("Study");

            // Row 11 is LED brightness; item 4 takes it from 2 to 4, shown as Highest.
            Pick(app, 11, "== BrightnessSettingsView", "RecyclerView 4");

            Until(speaker, "state brightness: 2 -> 4");
            app.Until(s => Row(s, "LED BRIGHTNESS") == "Highest");
        }

        [Fact]
        public void TappingAutoPowerOffTurnsItOffAndOnAgainOnTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.68", "Study_0905168");
            using var app = Settings("Study");

            // The trailing 1 selects the second switch_value on the screen; the first one is used
            // by the firmware test below.
            app.Do("tap switch_value 1");

            Until(speaker, "state auto power: 10 -> 0");
            // \s+ lets the switch line follow the row title across the line break in the dump.
            app.Until(s => Regex.IsMatch(s, "\"AUTO POWER OFF\"\\s+switch_value Switch \"\" unchecked"));
            // The second tap must restore the speaker's previous value of 10, not just turn the
            // switch back on.
            app.Do("tap switch_value 1");
            Until(speaker, "state auto power: 0 -> 10");
            app.Until(s => Regex.IsMatch(s, "\"AUTO POWER OFF\"\\s+switch_value Switch \"\" checked"));
        }

        [Fact]
        public void SwitchingFirmwareAutoUpdateOffSetsManualModeOnTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.69", "Study_0905169");
            using var app = Settings("Study");
            // The AUTO UPDATE row must be on screen before the first switch_value is tapped.
            Assert.Contains("AUTO UPDATE", app.Screen);

            app.Do("tap switch_value");

            Until(speaker, "state firmware update mode: AUTO -> MANUAL");
            Assert.Equal("switch_value Switch \"\" unchecked", app.Line("switch_value"));
        }

        [Fact]
        public void AboutThisSpeakerShowsItsModelAddressSerialAndSoftware()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.60", "Study_0905170", "--firmware", "352");
            using var app = Settings("Study");

            app.Do("item recycler 6");
            string screen = app.Until(s => s.Contains("== AboutSpeakerView") && Row(s, "SYSTEM SOFTWARE VERSION") == "352");

            // The expected serial is the digits after the underscore in the speaker's name; the
            // three rows are read in order by Row.
            Assert.Equal(new[] { "Music 5", "127.0.0.60", "0905170" }, new[] { "MODEL", "IP ADDRESS", "SERIAL NUMBER" }.Select(t => Row(screen, t)));
        }

        [Fact]
        public void AcceptingTheUpdatePromptUpdatesTheSpeakersFirmware()
        {
            // Started without --firmware; the log is expected to show 350 -> 351, and the app must
            // raise the update prompt by itself.
            using var speaker = SpeakerProcess.Start("127.0.0.61", "Study_0903171");
            using var app = Speakers("Study");
            app.Do("item recycler 0");
            app.Until(s => s.Contains("== SoundSettingsView") && s.Contains("dialog \"NEW UPDATE AVAILABLE\""));

            app.Do("tap positive");

            app.Until(s => s.Contains("== FirmwareUpdateView"));
            // The update gets the longer wait of 40.
            app.Until(s => s.Contains("== FirmwareUpdateCompleteView"), 40);
            Assert.Contains("state firmware: 350 -> 351", speaker.Log);
            Assert.Matches(@"firmware package http://127\.0\.0\.1:\d+/v1/devices/firmware/files/Music3-351\.bin: HTTP 200", speaker.Log);
            app.Do("tap close_button");
            app.Until(s => s.Contains("== MainContainerView"));
        }

        [Fact]
        public void GroupingTwoSpeakersLinksThemUnderTheChosenName()
        {
            using var kitchen = SpeakerProcess.Start("127.0.0.62", "Kitchen_0905172");
            using var lounge = SpeakerProcess.Start("127.0.0.63", "Lounge_0905173");
            using var app = Group("Downstairs", kitchen, lounge);

            // Only the "Downstairs_" prefix is fixed; whatever the app appends to the group name
            // is not checked.
            Assert.All(new[] { kitchen, lounge }, s => Assert.Contains("state group: Free -> Grouped,Downstairs_", s.Log));
        }

        [Fact]
        public void PairingTwoSpeakersSetsTheLeftAndRightChannels()
        {
            using var kitchen = SpeakerProcess.Start("127.0.0.64", "Kitchen_0905174");
            using var lounge = SpeakerProcess.Start("127.0.0.65", "Lounge_0905175");
            using var app = Pair("Duo", kitchen, lounge);

            // The double space is the empty previous pair name.
            Assert.All(new[] { kitchen, lounge }, s => Assert.Contains("state stereo pair:  -> SYNC_Duo", s.Log));
            // Kitchen was dragged to the left target and gets channel 1; Lounge, on the right,
            // gets 2.
            Until(kitchen, "state channel: 0 -> 1");
            Until(lounge, "state channel: 0 -> 2");
        }

        [Fact]
        public void AGroupCanBeRenamedAndThenDeleted()
        {
            using var kitchen = SpeakerProcess.Start("127.0.0.66", "Kitchen_0905176");
            using var lounge = SpeakerProcess.Start("127.0.0.67", "Lounge_0905177");
            using var app = Group("Downstairs", kitchen, lounge);
            app.Do("item recycler 0");
            app.Until(s => s.Contains("== GroupDetailsView") && s.Contains("title TextView \"Lounge\""));

            app.Do("tap rename_button");
            app.Do("type Input Upstairs");
            app.Do("tap positive");
            app.Until(s => s.Contains("== SpeakerSelectionView") && s.Contains("title TextView \"Upstairs\""), 30);
            // The rename has to reach both speakers, each waited for with its own poll.
            Assert.All(new[] { kitchen, lounge }, s => Until(s, "-> Grouped,Upstairs_"));
            app.Do("item recycler 0");
            app.Until(s => s.Contains("== GroupDetailsView"));
            // button2 asks for the deletion and positive confirms it.
            app.Do("tap button2");
            app.Do("tap positive");

            app.Until(s => s.Contains("== SpeakerSelectionView") && s.Contains("title TextView \"Kitchen\"") && s.Contains("title TextView \"Lounge\""), 30);
            // \S+ accepts the unknown suffix after "Upstairs_".
            Assert.All(new[] { kitchen, lounge }, s => Until(s, "state group: Grouped,Upstairs_\\S+ -> Free"));
        }

        [Fact]
        public void SlidingTheStereoBalanceRightLowersTheLeftSpeakerAndRaisesTheRight()
        {
            using var kitchen = SpeakerProcess.Start("127.0.0.68", "Kitchen_0905178");
            using var lounge = SpeakerProcess.Start("127.0.0.69", "Lounge_0905179");
            using var app = Pair("Duo", kitchen, lounge);
            app.Do("item recycler 0");
            app.Until(s => s.Contains("== GroupDetailsView") && s.Contains("STEREO BALANCE"));
            app.Do("item RecyclerView 2");
            app.Until(s => s.Contains("== BalanceView"));

            // A quarter slide to the right moves the balance by 8 on each speaker from its
            // starting 17: the left speaker goes to 17 - 8 = 9 and the right to 17 + 8 = 25. The
            // screen shows that step as "+8".
            app.Do("slide slider 0.25 0");

            Until(kitchen, "state balance: 17 -> 9");
            Until(lounge, "state balance: 17 -> 25");
            Assert.Equal("right_value TextView \"+8\"", app.Line("right_value"));
        }

        /// <summary>Signs in and opens Menu → Speakers until every named speaker is listed.</summary>
        private AppSession Speakers(params string[] names)
        {
            // Each session gets a new address, so sign-ins never share an account; it must be
            // registered before SignedIn.
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            var app = AppSession.SignedIn(_cloud, email);
            app.Do("tap menu_button");
            app.Do("item recyclerview 2");
            // The wait ends only when every given name has a title line; with no names, reaching
            // the screen is enough.
            app.Until(s => s.Contains("== SpeakerSelectionView") && names.All(n => s.Contains($"title TextView \"{n}\"")), 30);
            return app;
        }

        /// <summary>Opens the settings of the one speaker listed.</summary>
        private AppSession Settings(string name)
        {
            var app = Speakers(name);
            // Item 0 is the only speaker in the list. LED BRIGHTNESS appearing marks that the
            // settings rows have loaded.
            app.Do("item recycler 0");
            app.Until(s => s.Contains("== SoundSettingsView") && s.Contains("LED BRIGHTNESS"));
            return app;
        }

        /// <summary>Opens a settings row's page, picks an item there and comes back to the settings.</summary>
        private static void Pick(AppSession app, int row, string page, string item)
        {
            // Row numbers count the settings list from 0. The wait for the page title keeps the
            // item tap from landing on the settings screen.
            app.Do("item recycler " + row);
            app.Until(s => s.Contains(page));
            app.Do("item " + item);
            app.Do("back");
            app.Until(s => s.Contains("== SoundSettingsView"));
        }

        /// <summary>Drags both speakers into a new group, names it and waits for it on the Speakers screen.</summary>
        private AppSession Group(string name, SpeakerProcess first, SpeakerProcess second)
        {
            // The speakers are always found by the names Kitchen and Lounge.
            var app = Speakers("Kitchen", "Lounge");
            app.Do("tap group_button");
            app.Do("tap group_button");
            app.Until(s => s.Contains("== GroupSpeakersView"));
            app.Do($"drag DevicesList {Index(app.Screen, "DevicesList", "Kitchen")} Target2");
            // The index is read from the screen as it stands after the first drag.
            app.Do($"drag DevicesList {Index(app.Screen, "DevicesList", "Lounge")} Target2 1");
            return Create(app, name);
        }

        /// <summary>Drags Kitchen to the left and Lounge to the right side, names the pair and waits for it.</summary>
        private AppSession Pair(string name, SpeakerProcess left, SpeakerProcess right)
        {
            var app = Speakers("Kitchen", "Lounge");
            app.Do("tap group_button");
            app.Do("tap stereo_pair_button");
            app.Until(s => s.Contains("== StereoPairView"));
            // Kitchen always goes to the left target and Lounge to the right.
            app.Do($"drag devices {Index(app.Screen, "devices", "Kitchen")} leftTarget");
            app.Do($"drag devices {Index(app.Screen, "devices", "Lounge")} rightTarget");
            return Create(app, name);
        }

        private static AppSession Create(AppSession app, string name)
        {
            // Create must be enabled once both speakers are placed.
            Assert.DoesNotContain("disabled", app.Line("create_button"));
            app.Do("tap create_button");
            app.Do("type Input " + name);
            app.Do("tap positive");
            // Returns only when the new group or pair name is listed, so the caller's next step
            // sees it.
            app.Until(s => s.Contains("== SpeakerSelectionView") && s.Contains($"title TextView \"{name}\""), 40);
            return app;
        }

        /// <summary>The index of the named speaker in a list on the screen.</summary>
        private static int Index(string screen, string list, string name)
        {
            // Starts at the line whose trimmed text begins with the list name and a space; ordinal
            // matching keeps the prefix exact.
            var lines = screen.Split('\n').SkipWhile(l => !l.TrimStart().StartsWith(list + " ", StringComparison.Ordinal)).ToList();
            int index = -1;
            // The list's entries are the lines after its header indented by four spaces; the first
            // less-indented line ends the list.
            foreach (var line in lines.Skip(1).TakeWhile(l => l.StartsWith("    ", StringComparison.Ordinal)))
            {
                var item = Regex.Match(line, @"^\s*\[(\d+)\]");
                // A line starting with "[n]" sets the current index, and lines without it keep the
                // last one. So a title under "[1]" gives 1; a title before any "[n]" line gives
                // -1.
                index = item.Success ? int.Parse(item.Groups[1].Value) : index;
                if (line.Trim() == $"title TextView \"{name}\"")
                {
                    return index;
                }
            }

            // Also reached when the list header is not on the screen at all; the whole screen goes
            // into the message.
            throw new InvalidOperationException($"{name} is not in {list}:\n{screen}");
        }

        /// <summary>The value shown under a settings row's title.</summary>
        private static string Row(string screen, string title)
        {
            // Lines are trimmed so that the indentation of the dump plays no part.
            var lines = screen.Split('\n').Select(l => l.Trim()).ToList();
            int at = lines.IndexOf($"title TextView \"{title}\"");
            // The value must be the very next line, in the form text TextView "..."; for example,
            // EQUALIZER followed by text TextView "SPEECH" gives SPEECH. The greedy .* keeps
            // quotes inside the value.
            var value = at < 0 ? null : Regex.Match(lines[at + 1], "^text TextView \"(.*)\"$");
            // Gives null when the title is missing or the next line is not a text line.
            return value?.Success == true ? value.Groups[1].Value : null;
        }

        private static void Until(SpeakerProcess speaker, string pattern)
        {
            // The log is read again on each pass, for at most 100 passes 100 ms apart, so about
            // ten seconds.
            for (int i = 0; i < 100 && !Regex.IsMatch(speaker.Log, pattern); i++)
            {
                System.Threading.Thread.Sleep(100);
            }

            // Fails with the log in the message if the pattern never showed up.
            Assert.Matches(pattern, speaker.Log);
        }
    }
}
