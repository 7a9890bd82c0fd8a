/*
 * UI tests that drive the signed-in app by screen commands and read its text dumps of the screen,
 * against the shared cloud catalogue. Each test registers a fresh account through Account,
 * sometimes links Melodia or seeds liked artists in the taste profile before signing in, then taps
 * through pages. Helpers chain in order: SignedIn calls Account, and OnArtistPage calls SignedIn.
 * Account records the newest address in _email, which a test later uses to query the cloud as that
 * user. Until returns the screen once its condition holds, so assertions run on that same dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// Browse and search jobs through the running program: home, radio browse, search and its service filter, the artist,
    /// playlist, album, radio station and Play Me pages, the "see all" lists and liking from a page, against the
    /// cloud stand-in's catalogue (services melodia and airwaves).
    /// </summary>
    [Collection("App")]
    public sealed class BrowseJobsTests
    {
        /// <summary>
        /// Shared by every test in the "App" collection, so each test makes its own account instead
        /// of reusing state.
        /// </summary>
        private readonly CloudServer _cloud;

        /// <summary>
        /// xUnit passes in the collection's CloudServer instance.
        /// </summary>
        public BrowseJobsTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void HomeShowsTheUsersArtistRadioAndBrowseGroups()
        {
            // Liking an artist before sign-in puts The Paper Lanterns into the profile row when
            // home first loads.
            using var app = SignedIn(likeAnArtist: true);

            string screen = app.Until(s => s.Contains("BROWSE ALL"));

            Assert.Contains("title TextView \"ARTISTS ON YOUR PROFILE\"", screen);
            Assert.Contains("title TextView \"The Paper Lanterns\"", screen);
            Assert.Contains("title TextView \"RECOMMENDED RADIO FOR YOU\"", screen);
            Assert.Contains("title TextView \"Harbour FM\"", screen);
            // A literal "{0}" on screen would mean a format string was shown without its value
            // filled in.
            Assert.DoesNotContain("{0}", screen);
        }

        [Fact]
        public void RadioBrowseDrillsIntoACategoryBackUpAndSearchesRadio()
        {
            using var app = SignedIn();
            app.Until(s => s.Contains("BROWSE ALL"));

            // The first browse tile leads to the Airwaves Radio browse page.
            app.Do("item rvBrowse 0");
            app.Until(s => s.Contains("title TextView \"Airwaves Radio\"") && s.Contains("\"By genre\""));
            // The sixth row of that page is the one leading to the genre list checked below.
            app.Do("item recycler 5");
            string genre = app.Until(s => s.Contains("\"Serene Classics\""));
            Assert.Contains("title TextView \"By genre\"", genre);
            Assert.Contains("title TextView \"Jazz\"", genre);

            // Backing out should restore the radio browse page, including its "Local stations"
            // row.
            app.Do("back");
            app.Until(s => s.Contains("title TextView \"Airwaves Radio\"") && s.Contains("\"Local stations\""));

            // Search opened from radio browse starts with its RADIO category selected.
            app.Do("tap search_box");
            Assert.Contains("text TextView \"RADIO\" selected", app.Until(s => s.Contains("searchCategories")));
            app.Do("back");
            // Each back undoes one level: first the search closes, then the radio page returns to
            // home.
            app.Until(s => s.Contains("\"Local stations\"") && !s.Contains("searchCategories"));
            app.Do("back");
            app.Until(s => s.Contains("BROWSE ALL") && !s.Contains("\"Local stations\""));
        }

        [Fact]
        public void SearchListsGroupedResultsAndOpensTheChosenAlbum()
        {
            using var app = SignedIn(linkMelodia: true);
            app.Do("tap search_button");
            app.Do("type search_string Paper");
            string results = app.Until(s => s.Contains("title TextView \"SONGS\""));
            Assert.Contains("title TextView \"ARTISTS\"", results);
            Assert.Contains("title TextView \"ALBUMS\"", results);

            // The fifth row of the results is expected to be the Paper Boats album, as the album
            // page assertions show.
            app.Do("item search_results 4");
            string album = app.Until(s => s.Contains("== AlbumDetailsView") && s.Contains("\"3 tracks\""));
            Assert.Contains("title TextView \"Paper Boats\"", album);
            Assert.Contains("title TextView \"Fold Me Up\"", album);

            app.Do("back");
            app.Until(s => s.Contains("BROWSE ALL"));
            app.Do("tap search_button");
            // An album opened from search is expected under recent searches afterwards.
            Assert.Contains("\"Paper Boats\"", app.Until(s => s.Contains("Recent searches")));
        }

        [Fact]
        public void ChoosingAServiceFiltersTheSearch()
        {
            using var app = SignedIn(linkMelodia: true);
            app.Do("tap search_button");
            app.Do("tap filter_button");
            app.Until(s => s.Contains("== ChooseServiceView") && s.Contains("\"Airwaves Radio\""));

            // The third row of the service chooser; after choosing it, Harbour FM is found but
            // Harbour Lights is not.
            app.Do("item recycler 2");
            app.Do("type search_string Harbour");
            string results = app.Until(s => s.Contains("title TextView \"Harbour FM\""));

            Assert.DoesNotContain("Harbour Lights", results);
        }

        [Fact]
        public void TheArtistPageListsBiographySongsAlbumsAndRelatedArtists()
        {
            using var app = SignedIn(likeAnArtist: true);
            app.Until(s => s.Contains("rvArtists"));

            app.Do("item rvArtists 0");
            // Waiting for the related-artists list makes sure the page has loaded past its
            // biography before the blocks are read.
            string page = app.Until(s => s.Contains("== ArtistDetailsView") && s.Contains("SeeAllArtistsRecyclerView"));

            Assert.Contains("A four-piece from a seaside town", page);
            // Each title is checked within the block for its own list, so a title appearing in the
            // wrong list fails.
            Assert.Contains("title TextView \"Letters Home\"", AppSession.Block(page, "SeeAllTracksRecyclerView"));
            Assert.Contains("title TextView \"Lamplight Letters\"", AppSession.Block(page, "SeeAllAlbumsRecyclerView"));
            Assert.Contains("title TextView \"Mira Vell\"", AppSession.Block(page, "SeeAllArtistsRecyclerView"));
        }

        [Fact]
        public void ThePlaylistPageListsItsTracks()
        {
            using var app = SignedIn(linkMelodia: true);
            app.Until(s => s.Contains("rvPlaylists"));

            app.Do("item rvPlaylists 1");
            // Waiting for "4 tracks" makes sure the track list has loaded, not just the heading.
            string page = app.Until(s => s.Contains("== PlaylistDetailsView") && s.Contains("\"4 tracks\""));

            Assert.Contains("subtitle TextView \"By Melodia Editors - Melodia\"", page);
            Assert.Contains("title TextView \"Midnight Ledger\"", page);
            Assert.Contains("title TextView \"Blue Water\"", page);
        }

        [Fact]
        public void AnAlbumOpensFromTheArtistPageWithItsTracks()
        {
            using var app = OnArtistPage();

            app.Do("item SeeAllAlbumsRecyclerView 0");
            string page = app.Until(s => s.Contains("== AlbumDetailsView") && s.Contains("\"3 tracks\""));

            Assert.Contains("subtitle TextView \"The Paper Lanterns\"", page);
            Assert.Contains("title TextView \"Candle Weather\"", page);
        }

        [Fact]
        public void ARadioStationPageShowsItsDescription()
        {
            using var app = SignedIn();
            app.Until(s => s.Contains("rvRadio"));

            app.Do("item rvRadio 0");
            string page = app.Until(s => s.Contains("== RadioDetailsView") && s.Contains("recyclerView"));

            Assert.Contains("title TextView \"Harbour FM\"", page);
            Assert.Contains("subtitle TextView \"Intelligent radio station\"", page);
        }

        [Fact]
        public void APlayMeMixOpensWithItsDescription()
        {
            string email = Account(linkMelodia: true);
            // The profile is seeded with two liked artists before sign-in, so home already has
            // them when it builds its Play Me row.
            _cloud.Send(email, HttpMethod.Post, "/v1/user/tasteprofile/items", "{\"liked_artists\":[{\"id\":\"ar-lanterns\"},{\"id\":\"ar-miravel\"}]}");
            using var app = AppSession.SignedIn(_cloud, email);
            app.Until(s => s.Contains("rvPlayMe"));

            app.Do("item rvPlayMe 2");
            string page = app.Until(s => s.Contains("== PlayMeDetailsView") && s.Contains("recyclerView"));

            Assert.Contains("subtitle TextView \"FAVOURITE TRACKS\"", page);
            Assert.Contains("Why not check my favourites?", page);
        }

        [Fact]
        public void SeeAllListsEveryLikedArtistAndOpensOne()
        {
            string email = Account();
            // Builds six {"id":"ar-…"} objects joined by commas; with six liked artists the
            // profile row offers a "See all" tile.
            string liked = string.Join(",", new[] { "lanterns", "miravel", "ironfern", "quartz", "ottoline", "bluecanal" }.Select(id => $"{{\"id\":\"ar-{id}\"}}"));
            _cloud.Send(email, HttpMethod.Post, "/v1/user/tasteprofile/items", "{\"liked_artists\":[" + liked + "]}");
            using var app = AppSession.SignedIn(_cloud, email);
            app.Until(s => s.Contains("title TextView \"See all\""));

            // The sixth tile of the artist row, which the preceding wait shows is "See all".
            app.Do("item rvArtists 5");
            string list = app.Until(s => s.Contains("title TextView \"artists\"") && s.Contains("\"The Paper Lanterns\""));
            Assert.Contains("title TextView \"Blue Canal Trio\"", AppSession.Block(list, "recycler"));

            // The sixth row of the full list is expected to open The Paper Lanterns, so the list
            // is not in the order the artists were posted.
            app.Do("item recycler 5");
            app.Until(s => s.Contains("== ArtistDetailsView") && s.Contains("title TextView \"The Paper Lanterns\""));
        }

        [Fact]
        public void LikingAnAlbumFromItsPageAddsItToTheTasteProfile()
        {
            using var app = OnArtistPage();
            app.Do("item SeeAllAlbumsRecyclerView 0");
            app.Until(s => s.Contains("== AlbumDetailsView") && s.Contains("\"3 tracks\""));

            app.Do("tap favourite_button");

            // Polls the taste profile up to 20 times, waiting between tries, and stops as soon as
            // the liked album shows up.
            for (int i = 0; i < 20 && !_cloud.Send(_email, HttpMethod.Get, "/v1/user/tasteprofile").Contains("Lamplight Letters"); i++)
            {
                app.Do("wait 1");
            }

            var taste = JObject.Parse(_cloud.Send(_email, HttpMethod.Get, "/v1/user/tasteprofile"));
            // A fresh account has liked only this album, so it is the first entry.
            Assert.Equal("al-lanterns-1", (string)taste["liked_albums"][0]["id"]);
        }

        [Fact]
        public void WhereSpotifyIsLinkOnlyHomeShowsItsTileThatOpensTheSpotifyApp()
        {
            // A separate cloud started for Germany, disposed at the end, so the shared server's
            // settings are untouched.
            using var cloud = CloudServer.StartWith("--country", "de");
            string email = CloudServer.NewEmail("browse");
            cloud.Register(email);
            // The RALDALIA_APPS setting lists spotify for this session only.
            using var app = AppSession.SignedIn(cloud, email, settings: new Dictionary<string, string> { ["RALDALIA_APPS"] = "spotify" });
            app.Until(s => s.Contains("laySpotify"));

            // The tap's output reports the VIEW intent the app fires with a spotify: URI.
            Assert.Contains("! opened android.intent.action.VIEW spotify:\n", app.Do("tap laySpotify"));
        }

        /// <summary>
        /// Address of the account most recently made by Account; tests that sign in through the
        /// helpers read it later to query the cloud as that user.
        /// </summary>
        private string _email;

        /// <summary>Signs a new account in; with <paramref name="likeAnArtist"/>, The Paper Lanterns are on its profile (and home).</summary>
        private AppSession SignedIn(bool linkMelodia = false, bool likeAnArtist = false)
        {
            // Linking happens before sign-in, so the app starts with Melodia already linked.
            string email = Account(linkMelodia);
            if (likeAnArtist)
            {
                _cloud.Send(email, HttpMethod.Post, "/v1/user/tasteprofile/items", "{\"liked_artists\":[{\"id\":\"ar-lanterns\"}]}");
            }

            return AppSession.SignedIn(_cloud, email);
        }

        /// <summary>
        /// Returns a session already on The Paper Lanterns' artist page with its album list loaded;
        /// the caller owns and disposes it.
        /// </summary>
        private AppSession OnArtistPage()
        {
            var app = SignedIn(linkMelodia: true, likeAnArtist: true);
            app.Until(s => s.Contains("rvArtists"));
            app.Do("item rvArtists 0");
            app.Until(s => s.Contains("== ArtistDetailsView") && s.Contains("SeeAllAlbumsRecyclerView"));
            return app;
        }

        /// <summary>Registers a new account (with the Melodia service linked, as its sign-in page does, if asked).</summary>
        private string Account(bool linkMelodia = false)
        {
            // Each call makes a new address and overwrites _email, so only the last account made
            // is remembered.
            _email = CloudServer.NewEmail("browse");
            _cloud.Register(_email);
            if (linkMelodia)
            {
                _cloud.Link(_email, "melodia");
            }

            return _email;
        }

        /// <summary>Sends a request to the cloud as the account's user and returns the body.</summary>
    }
}
