using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// The player jobs (play on a speaker, choose a speaker, remote speakers, now playing, play/pause,
    /// volume, presets, favourites) through the running program, against stand-in speakers on 127.0.0.47-59.
    /// </summary>
    [Collection("App")]
    public sealed class PlayerJobsTests
    {
        /// <summary>
        /// Shared by all tests in the "App" collection; each test uses a new account, and each
        /// speaker uses a loopback address and name of its own.
        /// </summary>
        private readonly CloudServer _cloud;

        public PlayerJobsTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void PlayingARadioStationStartsItOnTheSpeakerAndShowsItInTheMiniPlayer()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.50", "Kitchen_0903150");
            using var app = SignedInWithSpeakers(speaker);

            PlayRadio(app, 0);

            // Block cuts the mini player's part out of the dump; a pause button there means
            // something is playing.
            Assert.Contains("Harbour FM", AppSession.Block(app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button")), "miniPlayerContainer"));
            // The PlayPreset request body must carry the station's title and the "teltetec" play
            // type.
            Assert.Matches("<- Set PlayPreset .*\"play_title\":\"Harbour FM\",\"play_type\":\"teltetec\"", speaker.Log);
            Assert.Contains("stopped -> playing", speaker.Log);
        }

        [Fact]
        public void WithTwoSpeakersThePickerListsBothAndPlaysOnThePickedOne()
        {
            using var kitchen = SpeakerProcess.Start("127.0.0.51", "Kitchen_0903151");
            using var lounge = SpeakerProcess.Start("127.0.0.52", "Lounge_0903152");
            using var app = SignedInWithSpeakers(kitchen, lounge);

            PlayRadio(app, 1);
            // With two speakers known, Play opens a picker instead of playing at once.
            string picker = app.Until(s => s.Contains("== ChooseSpeakerPopupView"));
            Assert.Contains("\"Kitchen\"", picker);
            app.Do($"item recycler {IndexOf(picker, "recycler", "\"Lounge\"")}");

            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("Neon 101"));
            Assert.Matches("<- Set PlayPreset .*\"play_title\":\"Neon 101\"", lounge.Log);
            // The speaker not picked received no PlayPreset at all.
            Assert.DoesNotContain("PlayPreset", kitchen.Log);
        }

        [Fact]
        public void ServiceMusicGoesToTheRemoteSpeakerPickedFromTheServicesDevices()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            _cloud.Link(email, "melodia");
            // Liking the artist makes it show on home, so rvArtists row 0 is that artist.
            LikeLanterns(email);
            using var app = AppSession.SignedIn(_cloud, email);

            app.Do("item rvArtists 0");
            app.Until(s => s.Contains("== ArtistDetailsView") && s.Contains("\"The Paper Lanterns\""));
            app.Do("tap play_button");
            string picker = app.Until(s => s.Contains("== ChooseRemoteSpeakerPopupView"));
            Assert.Contains("\"Studio Monitors\"", picker);
            // Only some of the service's devices are offered in the picker.
            Assert.DoesNotContain("Work Laptop", picker);
            app.Do("item recycler 0");

            // The cloud reports the remote device by name, so the check is made there rather than
            // on any speaker.
            Assert.NotNull(_cloud.Process.WaitFor(l => l.Contains("remote device Kitchen Soundbar (melodia)") && l.Contains("now plays The Paper Lanterns"), 20));
        }

        [Fact]
        public void ServiceMusicWithTheServiceNotLinkedAsksToSignInAndPlaysNothing()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            LikeLanterns(email);
            using var app = AppSession.SignedIn(_cloud, email);

            app.Do("item rvArtists 0");
            app.Until(s => s.Contains("== ArtistDetailsView") && s.Contains("play_button"));
            // Counts the cloud's play-related requests before the tap; an equal count afterwards
            // shows nothing was asked for.
            int playRequests = _cloud.Process.Lines.Count(l => l.Contains("/playables") || l.Contains("/devices?"));
            app.Do("tap play_button");

            string screen = app.Until(s => s.Contains("dialog \"Error\""));
            Assert.Contains("Please sign in to your", screen);
            Assert.Contains("[positive: Go to music profile", screen);
            Assert.Equal(playRequests, _cloud.Process.Lines.Count(l => l.Contains("/playables") || l.Contains("/devices?")));
        }

        [Fact]
        public void TheFullPlayerShowsTheStationAndTheSpeakersName()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.53", "Study_0903153");
            using var app = SignedInWithSpeakers(speaker);
            // Row 2 of the recommended radio is Blue Hour Radio.
            PlayRadio(app, 2);
            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"));

            app.Do("tap open_player_button");

            string player = AppSession.Block(app.Until(s => AppSession.Block(s, "playerContainer").Contains("device_name")), "playerContainer");
            Assert.Contains("device_name TextView \"Study\"", player);
            Assert.Contains("title TextView \"Blue Hour Radio\"", player);
            Assert.Contains("pause_button", player);
        }

        [Fact]
        public void TheVolumeSliderShowsTheSpeakersVolumeAndSetsIt()
        {
            // The speaker starts at volume 40, which the player must show before the slider is
            // moved.
            using var speaker = SpeakerProcess.Start("127.0.0.56", "Attic_0903156", "--volume", "40");
            using var app = SignedInWithSpeakers(speaker);
            PlayRadio(app, 0);
            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"));
            app.Do("tap open_player_button");
            app.Until(s => AppSession.Block(s, "playerContainer").Contains("volume_text TextView \"40 %\""));

            // Moves the handle by 0, -2, which is expected to raise the volume.
            app.Do("slide volume_handle 0 -2");

            string shown = Regex.Match(AppSession.Block(app.Screen, "playerContainer"), "volume_text TextView \"(\\d+) %\"").Groups[1].Value;
            Assert.True(int.Parse(shown) > 40, "the slider did not go up: " + shown);
            // The speaker must log the value the slider now shows; for example, a shown "55" waits
            // for "state volume: 40 -> 55".
            app.Until(s => speaker.Log.Contains($"state volume: 40 -> {shown}"));
        }

        [Fact]
        public void PauseAndPlayFromTheMiniPlayerReachTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.54", "Den_0903154");
            using var app = SignedInWithSpeakers(speaker);
            PlayRadio(app, 0);
            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"));
            app.Do("back");
            // Back leaves the details screen while the mini player keeps showing the station
            // playing.
            app.Until(s => s.Contains("== MainContainerView") && AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"));

            app.Do("tap pause_button");
            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("play_button Button \"Play\""));
            Assert.Contains("'PAUSE'", speaker.Log);
            Assert.Contains("playing -> paused", speaker.Log);

            app.Do("tap play_button");
            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"));
            Assert.Contains("paused -> playing", speaker.Log);

            app.Do("tap open_player_button");
            // For a radio station, the full player shows Next as disabled.
            Assert.Contains("next_button Button \"Next\" disabled", AppSession.Block(app.Until(s => AppSession.Block(s, "playerContainer").Contains("next_button")), "playerContainer"));
        }

        [Fact]
        public void AStationSavedToAPresetIsListedThereAndPlaysFromIt()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.55", "Hall_0903155");
            using var app = SignedInWithSpeakers(speaker);
            app.Do("item rvRadio 1");
            app.Until(s => s.Contains("== RadioDetailsView") && s.Contains("\"Neon 101\""));

            // Presets are numbered from 1 on the speaker, so the third row (index 2) is preset 3.
            SaveToThirdPreset(app, "RadioDetailsView");
            Assert.Contains("state preset 3: (empty) -> Neon 101", speaker.Log);

            app.Do("back");
            app.Do("tap presets_button");
            string presets = app.Until(s => s.Contains("\"PRESET SETUP\"") && s.Contains("\"Auxiliary\""));
            // Row [2] of the preset list must now hold Neon 101.
            Assert.Matches("\\[2\\] - LinearLayout\\s+image EnhancedImageView\\s+title TextView \"Neon 101\"", presets);
            // Playing from row 2 must send play_identity "3", the same 1-based preset number.
            app.Do("item RecyclerView 2");

            app.Until(s => Regex.IsMatch(s, "title TextView \"Neon 101\"\\s+text TextView \"[^\"]*\"\\s+active TextView"));
            Assert.Matches("<- Set PlayPreset .*\"play_identity\":\"3\"", speaker.Log);
            // The speaker's latest playing state names preset 3 as the source.
            Assert.Contains("preset 3", speaker.Log.Split('\n').Last(l => l.Contains("state playing:")));
        }

        [Fact]
        public void AnInputWithNothingConnectedIsNotSwitchedTo()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.57", "Porch_0903157");
            using var app = SignedInWithSpeakers(speaker);
            app.Do("tap presets_button");
            string presets = app.Until(s => s.Contains("\"No source detected\""));
            // Counts the speaker's Set requests before the tap; the count must stay the same after
            // waiting 2.
            int sets = Regex.Matches(speaker.Log, "<- Set ").Count;

            // The USB row is found by its text, and nothing is connected to it.
            app.Do($"item RecyclerView {IndexOf(presets, "RecyclerView", "\"USB\"")}");
            app.Do("wait 2");

            Assert.Equal(sets, Regex.Matches(speaker.Log, "<- Set ").Count);
            Assert.Contains("\"PRESET SETUP\"", app.Screen);
        }

        [Fact]
        public void ARadioUnheartedInFavouritesIsGoneWhenTheCategoryIsOpenedAgain()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            using var app = AppSession.SignedIn(_cloud, email);
            app.Do("item rvRadio 0");
            app.Until(s => s.Contains("== RadioDetailsView"));
            app.Do("tap favourite_button");
            // The POST to the taste profile shows the heart reached the cloud before leaving the
            // screen.
            Assert.NotNull(_cloud.Process.WaitFor(l => l.Contains("POST /v1/user/tasteprofile/items -> 200"), 10));
            app.Do("back");
            // The category's position is kept and reused for the second opening.
            int radio = OpenFavourites(app, "Radio");
            app.Do($"item categoriesRecyclerView {radio}");
            app.Until(s => s.Contains("title TextView \"Radio\"") && s.Contains("\"Harbour FM\""));

            app.Do("tap like_button");
            // The unlike deletes the station by service and id.
            Assert.NotNull(_cloud.Process.WaitFor(l => l.Contains("DELETE /v1/user/tasteprofile/servicecontent/airwaves/rs-harbour"), 10));
            app.Do("back");
            app.Until(s => s.Contains("categoriesRecyclerView"));
            app.Do($"item categoriesRecyclerView {radio}");

            string stations = app.Until(s => s.Contains("title TextView \"Radio\"") && s.Contains("itemsRecyclerView"));
            Assert.DoesNotContain("Harbour FM", AppSession.Block(stations, "itemsRecyclerView"));
        }

        [Fact]
        public void AddingASpotifyPlaylistToAPresetShowsHowToDoItFromTheSpotifyApp()
        {
            // Starts a separate cloud with country "se" for this test only; the account is
            // registered there, not on the shared cloud.
            using var cloud = CloudServer.StartWith("--country", "se");
            string email = CloudServer.NewEmail();
            cloud.Register(email);
            cloud.Link(email, "spotify");
            using var app = AppSession.SignedIn(cloud, email);
            app.Until(s => s.Contains("\"Nordic Mornings\""));
            app.Do("item rvPlaylists 0");
            app.Until(s => s.Contains("== PlaylistDetailsView") && s.Contains("preset_button"));

            app.Do("tap preset_button");

            Assert.Contains("\"Open the Spotify app\"", app.Until(s => s.Contains("\"How to play music on")));
        }

        [Fact]
        public void ASpeakerOnSpotifyConnectShowsSpotifyInThePlayerAndItsButtonOpensTheSpotifyApp()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.47", "Snug_0903147", "--spotify", "Says");
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            // RALDALIA_APPS lists "spotify" for this session.
            using var app = AppSession.SignedIn(_cloud, email, settings: new Dictionary<string, string> { ["RALDALIA_APPS"] = "spotify" });
            app.Until(s => speaker.Log.Contains("<- Get PlayData"), 30);

            // Back from the Spotify app that put the speaker on Spotify Connect: the player takes the speaker up.
            app.Do("background 1");
            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("Says"));
            app.Do("tap open_player_button");
            string player = AppSession.Block(app.Until(s => AppSession.Block(s, "playerContainer").Contains("spotify_button")), "playerContainer");
            Assert.Contains("device_name TextView \"Snug\"", player);
            Assert.Contains("pause_button", player);

            // The newline right after "spotify:" makes the opened address exactly "spotify:".
            Assert.Contains("! opened android.intent.action.VIEW spotify:\n", app.Do("tap spotify_button"));
        }

        [Fact]
        public void LikeAndDislikeOfThePlayingTrackReachTheTasteProfileAndDislikeSkipsToTheNextTrack()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.58", "Kitchen_0903158", "--api-url", _cloud.Url);
            using var app = PlayingSundayRecords(speaker);

            app.Do("tap like_button");
            // Polls the cloud until a liked track appears, then checks that the first one is the
            // playing track.
            Assert.Equal("tr-lanterns-1-1", (string)TasteOnceIt(app, _email, t => t["liked_tracks"].Any())["liked_tracks"][0]?["id"]);
            app.Do("tap dislike_button");

            // Dislike moves the player on to the playlist's next track.
            app.Until(s => AppSession.Block(s, "playerContainer").Contains("title TextView \"Glass Apples\""));
            Assert.Contains("text TextView \"Mira Vell\"", AppSession.Block(app.Screen, "playerContainer"));
            Assert.Equal("tr-lanterns-1-1", (string)TasteOnceIt(app, _email, t => t["disliked_tracks"].Any())["disliked_tracks"][0]?["id"]);
        }

        [Fact]
        public void ThePlayerMenuFavouritesThePlayingTracksArtistWhoThenShowsInFavourites()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.59", "Lounge_0903159", "--api-url", _cloud.Url);
            using var app = PlayingSundayRecords(speaker);

            app.Do("tap player_menu_button");
            app.Until(s => s.Contains("switch_value"));
            // The switch in the player menu favourites the playing track's artist.
            app.Do("tap switch_value");
            Assert.Equal("ar-lanterns", (string)TasteOnceIt(app, _email, t => t["liked_artists"].Any())["liked_artists"][0]?["id"]);
            // Three backs leave the player and its menu before the main menu is opened.
            app.Do("back");
            app.Do("back");
            app.Do("back");

            app.Do($"item categoriesRecyclerView {OpenFavourites(app, "Artists")}");
            app.Until(s => s.Contains("title TextView \"Artists\"") && AppSession.Block(s, "itemsRecyclerView").Contains("\"The Paper Lanterns\""));
        }

        [Fact]
        public void AMelodiaPlaylistSavedToAPresetIsStoredOnTheSpeaker()
        {
            using var speaker = SpeakerProcess.Start("127.0.0.49", "Study_0903149", "--api-url", _cloud.Url);
            using var app = SignedInWithSpeakers(speaker);
            app.Do("item rvPlaylists 0");
            // "5 tracks" shows the playlist's contents have loaded before the preset is saved.
            app.Until(s => s.Contains("== PlaylistDetailsView") && s.Contains("\"5 tracks\""));

            SaveToThirdPreset(app, "PlaylistDetailsView");
            Assert.Contains("state preset 3: (empty) -> Sunday Records", speaker.Log);
        }

        /// <summary>Saves the open details screen's content to the third preset (the picker's third row), back on that screen.</summary>
        private static void SaveToThirdPreset(AppSession app, string view)
        {
            app.Do("tap preset_button");
            // Waits for row [4], so the preset list has filled before row 2 is tapped.
            app.Until(s => s.Contains("\"REPLACE PRESET\"") && s.Contains("[4] - LinearLayout"));
            app.Do("item RecyclerView 2");
            app.Until(s => s.Contains("== " + view));
        }

        /// <summary>The account SignedInWithSpeakers made.</summary>
        private string _email;

        /// <summary>Signs a new account in (Melodia HiFi linked: it plays on the speaker itself) and waits until the app has asked each speaker for its state.</summary>
        private AppSession SignedInWithSpeakers(params SpeakerProcess[] speakers)
        {
            // Overwritten on every call, so _email is always the account of the latest sign-in.
            _email = CloudServer.NewEmail();
            _cloud.Register(_email);
            _cloud.Link(_email, "melodiahifi");
            var app = AppSession.SignedIn(_cloud, _email);
            foreach (var speaker in speakers)
            {
                // Waits for each speaker in turn; a speaker that is never polled makes Until give
                // up after the 30 passed to it.
                app.Until(s => speaker.Log.Contains("<- Get PlayData"), 30);
            }

            return app;
        }

        /// <summary>Plays Melodia HiFi's Sunday Records on the one speaker and opens the full player at its first track.</summary>
        private AppSession PlayingSundayRecords(SpeakerProcess speaker)
        {
            var app = SignedInWithSpeakers(speaker);
            app.Do("item rvPlaylists 0");
            app.Until(s => s.Contains("== PlaylistDetailsView") && s.Contains("\"5 tracks\""));
            app.Do("tap play_button");
            app.Until(s => AppSession.Block(s, "miniPlayerContainer").Contains("pause_button"));
            app.Do("tap open_player_button");
            // Letters Home must be the first track shown, by The Paper Lanterns, before the caller
            // acts on it.
            string player = AppSession.Block(app.Until(s => AppSession.Block(s, "playerContainer").Contains("title TextView \"Letters Home\"")), "playerContainer");
            Assert.Contains("text TextView \"The Paper Lanterns\"", player);
            return app;
        }

        /// <summary>Opens Profile › Update music profiles and returns the position of the category.</summary>
        private static int OpenFavourites(AppSession app, string category)
        {
            app.Do("tap menu_button");
            // The menu is already on screen after the tap, so the Profiles row is found in the
            // current dump.
            app.Do($"item recyclerview {IndexOf(app.Screen, "recyclerview", "\"Profiles\"")}");
            app.Do($"item recycler {IndexOf(app.Until(s => s.Contains("\"UPDATE MUSIC PROFILES\"")), "recycler", "\"UPDATE MUSIC PROFILES\"")}");
            // The position is that of the category's row in categoriesRecyclerView, for the caller
            // to tap.
            return IndexOf(app.Until(s => s.Contains("== FavouritesView") && s.Contains($"\"{category}\"")), "categoriesRecyclerView", $"\"{category}\"");
        }

        /// <summary>The account's taste profile once it meets the check (or after 10 s).</summary>
        private JObject TasteOnceIt(AppSession app, string email, Func<JObject, bool> check)
        {
            // Tries at most 11 times (i from 0 to 10) with a wait of 1 between tries, e.g. a check
            // first met at i = 3 returns after three waits.
            for (int i = 0; ; i++)
            {
                // Reads the profile from the cloud as that account, not through the app.
                var taste = JObject.Parse(_cloud.Send(email, HttpMethod.Get, "/v1/user/tasteprofile"));
                // After the last try the profile is returned even if the check failed, so the
                // caller's assertion reports what the cloud holds.
                if (check(taste) || i == 10)
                {
                    return taste;
                }

                app.Do("wait 1");
            }
        }

        /// <summary>Opens a station of home's recommended radio and taps Play.</summary>
        private static void PlayRadio(AppSession app, int index)
        {
            app.Do($"item rvRadio {index}");
            app.Until(s => s.Contains("== RadioDetailsView") && s.Contains("play_button"));
            app.Do("tap play_button");
        }

        /// <summary>The position of the first item of a list whose lines hold the text.</summary>
        private static int IndexOf(string screen, string list, string text)
        {
            var block = AppSession.Block(screen, list);
            // Rows are expected two spaces deeper than the block's first line; e.g. a header at 4
            // spaces gives rows at 6.
            string indent = new string(' ', block.Length - block.TrimStart().Length + 2);
            // Splits before each "[n]" row at that depth; Skip(1) drops the header's part, so an
            // item's index equals its row number.
            var items = Regex.Split(block, $@"\n(?={indent}\[\d+\])").Skip(1).ToList();
            int at = items.FindIndex(i => i.Contains(text));
            // Fails with the whole screen when no row holds the text, instead of returning -1.
            Assert.True(at >= 0, $"no {text} in {list}:\n{screen}");
            return at;
        }

        /// <summary>Likes The Paper Lanterns, so home lists the artist on the profile.</summary>
        private void LikeLanterns(string email) =>
            _cloud.Send(email, HttpMethod.Post, "/v1/user/tasteprofile/items", "{\"liked_artists\":[{\"id\":\"ar-lanterns\"}]}");
    }
}
