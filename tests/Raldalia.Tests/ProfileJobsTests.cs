/*
 * Drives the signed-in app through the profile, music-profile and Play Me screens, then checks
 * both the screen dumps and what the cloud stored. Each test registers a fresh e-mail on the
 * shared CloudServer and prepares the cloud side through Api. Token, Like, LinkService and
 * RegisterWithMobile all go through Api, which authenticates as the user when given a token and as
 * the app when not. The app is then steered with AppSession.Do commands and AppSession.Until
 * waits, and Index turns a visible text into the item number of a named list. The navigation
 * helpers return only once their target screen's markers are shown, so the next Do acts on that
 * screen.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// Profile jobs, run through the program: the profile screen (details, e-mail, mobile number, photo, services), the music
    /// profile (artists and genres) and the Play Me personas. Accounts, tastes, linked services and personas that a
    /// job only reads are set up on the cloud beforehand, as another phone would have done.
    /// </summary>
    [Collection("App")]
    public sealed class ProfileJobsTests
    {
        /// <summary>
        /// Handed in by xUnit for the "App" collection, so this one server is shared by the tests
        /// of that collection; accounts stay apart because every test registers a new e-mail.
        /// </summary>
        private readonly CloudServer _cloud;

        public ProfileJobsTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void TheProfileShowsNameEmailGenreBubblesAndLinkedServices()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            // The liked artist and the linked service are written on the cloud before the app
            // signs in, so they already exist when the profile is opened.
            string token = Token(email);
            Like(token, null, "ar-lanterns");
            LinkService(token, "melodia");

            using var app = AppSession.SignedIn(_cloud, email);
            string screen = OpenProfile(app);

            Assert.Contains("name TextView \"Ann Lee\"", screen);
            Assert.Contains("text TextView \"" + email + "\"", screen);
            // The pattern allows any whitespace, including the line break, between the circle and
            // its title, so Pop must be the view straight after a genreCircle; the only taste set
            // up is the liked ar-lanterns.
            Assert.Matches(@"genreCircle FrameLayout\s+title TextView ""Pop""", screen);
            // A linked service's row carries Disconnect as the text right after its title.
            Assert.Matches(@"title TextView ""Melodia""\s+text TextView ""Disconnect""", screen);
        }

        [Fact]
        public void ChangingTheEmailAddressLetsTheNewAddressSignInAndShowsItOnTheProfile()
        {
            string email = CloudServer.NewEmail(), changed = CloudServer.NewEmail("new");
            _cloud.Register(email);
            using var app = AppSession.SignedIn(_cloud, email);
            OpenProfile(app);

            // The row showing the current address opens the change screen; Index finds that row by
            // the address text itself.
            app.Do("item recycler " + Index(app.Screen, "recycler", email));
            app.Until(s => s.Contains("== ChangeEmailView"));
            app.Do("type emailEditText " + changed);
            app.Do("tap submit_button");

            app.Until(s => s.Contains("success TextView \"Email address successfully changed.\""));
            // Token asserts, through Api, that the password grant succeeds, so this proves the new
            // address signs in with the unchanged password.
            Assert.NotNull(Token(changed));
            // Tapping submit again on the success state leads back to the profile, which must then
            // list the new address.
            app.Do("tap submit_button");
            app.Until(s => s.Contains("== UserProfileView") && s.Contains("text TextView \"" + changed + "\""));
        }

        [Fact]
        public void AnEmailAddressOfAnotherAccountIsRefused()
        {
            string email = CloudServer.NewEmail(), other = CloudServer.NewEmail("other");
            _cloud.Register(email);
            // Both accounts exist on the cloud, so the app's request to take the other account's
            // address must be refused.
            _cloud.Register(other);
            using var app = AppSession.SignedIn(_cloud, email);
            OpenProfile(app);

            app.Do("item recycler " + Index(app.Screen, "recycler", email));
            app.Until(s => s.Contains("== ChangeEmailView"));
            app.Do("type emailEditText " + other);
            app.Do("tap submit_button");

            app.Until(s => s.Contains("error TextView \"This email address is already in use.\""));
        }

        [Fact]
        public void ChangingTheMobileNumberWithItsSmsCodeShowsTheNewNumber()
        {
            // The new national number is 7700 plus six random digits, and the registered one is
            // +4479 plus seven, so the two never coincide. For example, Next giving 123456 makes
            // 7700123456, shown later as +447700123456.
            string email = CloudServer.NewEmail(), number = "7700" + new Random().Next(100000, 999999);
            // The account is created with a verified mobile number, and its token is kept for the
            // final check on the cloud.
            string token = RegisterWithMobile(email, "+4479" + new Random().Next(1000000, 9999999));
            using var app = AppSession.SignedIn(_cloud, email);
            OpenProfile(app);

            // The phone row is found by its label, not by the current number.
            app.Do("item recycler " + Index(app.Screen, "recycler", "Phone Number."));
            app.Until(s => s.Contains("== ChangeMobileNumberView"));
            app.Do("tap countryCodeText");
            string codes = app.Until(s => s.Contains("country_codes"));
            Assert.Contains("text TextView \"United Kingdom (+44)\"", codes);
            // Choosing United Kingdom makes the full number +44 followed by the typed digits,
            // which is what the SMS line and the profile are matched against.
            app.Do("item country_codes " + Index(codes, "country_codes", "United Kingdom"));
            app.Do("type mobileNumberText " + number);
            app.Do("tap submit_button");
            app.Until(s => s.Contains("== VerifyMobileNumberView"));
            // The cloud process log holds one line per SMS sent. Matching on this exact number and
            // taking the last such line gets the code for this change, not the one sent at
            // registration to the other number.
            string code = _cloud.Process.Last(@"SMS to \+44" + number + @" .*code is (\d+)");
            // The verify screen has one field per digit, digit1Text to digit6Text; code[i] means a
            // code shorter than six characters throws here.
            for (int i = 0; i < 6; i++)
            {
                app.Do($"type digit{i + 1}Text {code[i]}");
            }

            app.Do("tap submit_button");
            app.Until(s => s.Contains("\"Mobile number successfully changed.\""));
            app.Do("tap OK");

            app.Until(s => s.Contains("== UserProfileView") && s.Contains("text TextView \"+44" + number + "\""));
            // The change must be stored on the cloud too, read back with the registration token.
            Assert.Equal("+44" + number, (string)Api(token, HttpMethod.Get, "v1/user")["mobile_number"]);
        }

        [Fact]
        public void AChosenPhotoIsUploadedAndShownAsTheProfileImage()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            // The user id names both the chosen file and the image the cloud stores, keeping them
            // apart per account.
            string user = (string)Api(Token(email), HttpMethod.Get, "v1/user")["user_id"];
            string photo = Path.Combine(_cloud.DataDir, user + "-photo.png");
            // The bytes only need to be known, so that the stored copy can be compared with them
            // afterwards.
            File.WriteAllBytes(photo, new byte[] { 0x89, 0x50, 0x4E, 0x47, 1, 2, 3, 4 });
            using var app = AppSession.SignedIn(_cloud, email);
            OpenProfile(app);

            // Given before the tap, so the answer is ready when the picker opened by photo_button
            // asks for a file.
            app.Do("answer ok " + photo);
            app.Do("tap photo_button");

            // The app fetching the image back with a 200 shows the upload finished; only then is
            // the stored file compared byte for byte.
            Assert.NotNull(_cloud.Process.WaitFor(l => l.Contains("GET /v1/images/users/" + user + ".png") && l.Contains("-> 200"), 20));
            Assert.Equal(File.ReadAllBytes(photo), File.ReadAllBytes(Path.Combine(_cloud.DataDir, "cloud", "images", user + ".png")));
        }

        [Fact]
        public void DisconnectingAServiceRemovesItsRowAndTheLink()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            string token = Token(email);
            LinkService(token, "melodia");
            using var app = AppSession.SignedIn(_cloud, email);
            OpenProfile(app);

            app.Do("item recycler " + Index(app.Screen, "recycler", "Melodia"));
            string prompt = app.Until(s => s.Contains("dialog \"ARE YOU SURE?\""));
            // The confirmation names both the service and the account holder it is linked to.
            Assert.Contains("linked to the Melodia account of Ann Lee", prompt);
            app.Do("tap Continue");

            // Waiting until no line quotes Melodia covers the row's title and any other text of
            // that row.
            app.Until(s => !s.Contains("\"Melodia\""));
            // The service stays listed with signed_in false; First throws if melodia is missing
            // from the list altogether.
            Assert.False((bool)Api(token, HttpMethod.Get, "v1/user/services")["services"].First(s => (string)s["id"] == "melodia")["signed_in"]);
        }

        [Fact]
        public void PickedAndSearchedArtistsBecomeFavouriteArtists()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            using var app = AppSession.SignedIn(_cloud, email);
            OpenArtistPicker(app);

            // Mira Vell is among the suggestions shown on opening, so tapping its row selects it
            // without a search.
            app.Do("item layout_personalisation_artist_recycler " + Index(app.Screen, "layout_personalisation_artist_recycler", "Mira Vell"));
            app.Do("type layout_personalisation_artist_search_box Iron");
            app.Until(s => s.Contains("layout_personalisation_artist_search_recycler") && s.Contains("\"Iron Fern\""));
            // Item 0 of the search results is tapped once Iron Fern is among them; the next wait
            // checks that it reached the selected list.
            app.Do("item layout_personalisation_artist_search_recycler 0");
            app.Until(s => s.Contains("layout_personalisation_artist_recycler_selected") && s.Contains("\"Iron Fern\""));
            app.Do("tap done_button");

            // Done leads to the favourites, which must hold both the suggested and the searched
            // artist.
            string favourites = app.Until(s => s.Contains("== FavouritesView") && s.Contains("itemsRecyclerView") && s.Contains("\"Iron Fern\""));
            Assert.Contains("title TextView \"Mira Vell\"", favourites);
        }

        [Fact]
        public void PickedGenresDecideTheSuggestedArtists()
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            using var app = AppSession.SignedIn(_cloud, email);
            OpenArtistPicker(app);

            app.Do("tap genres_button");
            string genres = app.Until(s => s.Contains("== GenreSelectionView") && s.Contains("\"Jazz\""));
            // Back from the background, the screen still shows each genre once.
            Assert.Single(app.Do("background 1").Split('\n'), l => l.Contains("PersonalisationGenreButton") && l.Contains("\"Jazz\""));
            // The buttons are taken from the dump read before backgrounding; counting only button
            // lines makes the position of Jazz its item index in the genre container.
            var buttons = genres.Split('\n').Where(l => l.Contains("PersonalisationGenreButton")).ToList();
            app.Do("item layout_personalisation_genre_container " + buttons.FindIndex(l => l.Contains("\"Jazz\"")));
            // Back returns to the artist picker, whose suggestions now follow the chosen genre.
            app.Do("back");

            // Ottoline Brask appearing while Iron Fern is gone shows that the suggestions changed
            // with the genre.
            string suggestions = app.Until(s => s.Contains("== ArtistSelectionView") && s.Contains("\"Ottoline Brask\"") && !s.Contains("\"Iron Fern\""));
            Assert.Contains("title TextView \"Blue Canal Trio\"", suggestions);
        }

        [Fact]
        public void PlayMeListsTheUsersMixesAndOpensOne()
        {
            // The token is discarded: this test checks the screens only.
            using var app = SignedInWithMixes(out _);
            string mixes = OpenPlayMe(app);
            Assert.Contains("title TextView \"Rock\"", mixes);

            app.Do("item recycler " + Index(mixes, "recycler", "Rock"));

            string details = app.Until(s => s.Contains("== PlayMeDetailsView"));
            Assert.Contains("play_button Button \"Play\"", details);
        }

        [Fact]
        public void ANewPersonaGetsItsArtistsAndTheNameGiven()
        {
            using var app = SignedInWithMixes(out string token);
            OpenPlayMe(app);

            // Searching for the quoted "+" matches only the add tile, not any title that merely
            // contains a plus.
            app.Do("item topRecycler " + Index(app.Screen, "topRecycler", "\"+\""));
            app.Until(s => s.Contains("== CreatePersonaView"));
            app.Do("tap create_button");
            app.Until(s => s.Contains("== ArtistSelectionView") && s.Contains("\"Quartz Harbour\""));
            app.Do("item layout_personalisation_artist_recycler " + Index(app.Screen, "layout_personalisation_artist_recycler", "Quartz Harbour"));
            app.Do("tap done_button");
            app.Until(s => s.Contains("== NamePersonaView"));
            app.Do("tap rename_button");
            app.Until(s => s.Contains("Input EditText"));
            // The new name goes into the rename dialog's Input field and is confirmed with OK.
            app.Do("type Input Kids");
            app.Do("tap OK");
            app.Until(s => s.Contains("name TextView \"Kids\""));
            app.Do("tap update_button");
            app.Until(s => s.Contains("== AddPersonaToPresetView"));
            app.Do("tap playme_button");

            app.Until(s => s.Contains("== AllPlayMeView") && s.Contains("title TextView \"Kids\""));
            // Single fails unless exactly one persona exists, the one just created.
            var persona = Api(token, HttpMethod.Get, "v1/user/profiles")["profiles"].Single();
            Assert.Equal("Kids", (string)persona["first_name"]);
            // The persona's own taste profile is addressed by its profile_user_id, and its JSON
            // text must name the picked artist's id.
            string liked = Api(token, HttpMethod.Get, "v1/user/tasteprofile?profile=" + (string)persona["profile_user_id"]).ToString();
            Assert.Contains("ar-quartz", liked);
        }

        [Fact]
        public void DeletingAPersonaRemovesItAndShowsTheOwnMixes()
        {
            // The Kids persona already exists on the cloud, with ar-ottoline as its liked artist.
            using var app = SignedInWithMixes(out string token, "Kids");
            OpenPlayMe(app);
            // The persona tile is awaited separately because OpenPlayMe's wait does not cover it,
            // and Index reads the current screen.
            app.Until(s => s.Contains("title TextView \"Kids\""));

            app.Do("item topRecycler " + Index(app.Screen, "topRecycler", "Kids"));
            app.Until(s => s.Contains("\"Delete profile\""));
            app.Do("item recycler " + Index(app.Screen, "recycler", "Delete profile"));
            app.Until(s => s.Contains("dialog \"Delete Profile\""));
            app.Do("tap Yes");

            // With the persona gone, the account's own Rock mix must be shown.
            app.Until(s => !s.Contains("\"Kids\"") && s.Contains("title TextView \"Rock\""));
            Assert.Empty(Api(token, HttpMethod.Get, "v1/user/profiles")["profiles"]);
        }

        [Fact]
        public void UpdatingAPersonaOpensItsOwnFavouriteArtists()
        {
            using var app = SignedInWithMixes(out _, "Kids");
            OpenPlayMe(app);
            app.Until(s => s.Contains("title TextView \"Kids\""));

            app.Do("item topRecycler " + Index(app.Screen, "topRecycler", "Kids"));
            app.Until(s => s.Contains("\"Delete profile\""));
            // Item 0 of the persona's menu is taken as the update entry, listed above Delete
            // profile.
            app.Do("item recycler 0");

            string favourites = app.Until(s => s.Contains("== FavouritesView") && s.Contains("\"Ottoline Brask\""));
            // The account's own favourites must not appear in the persona's list.
            Assert.DoesNotContain("\"The Paper Lanterns\"", favourites);
        }

        /// <summary>Menu › Profiles: the profile screen once the user's details are in.</summary>
        private static string OpenProfile(AppSession app)
        {
            app.Do("tap menu_button");
            app.Until(s => s.Contains("\"Profiles\""));
            // Item 1 of the menu list is the profile entry. The final wait also needs SIGN OUT and
            // the Name row, so the details have loaded before callers read the screen.
            app.Do("item recyclerview 1");
            return app.Until(s => s.Contains("== UserProfileView") && s.Contains("\"SIGN OUT\"") && s.Contains("title TextView \"Name\""));
        }

        /// <summary>Profile › Update music profiles › Artists › add: the artist picker with its suggestions.</summary>
        private static void OpenArtistPicker(AppSession app)
        {
            OpenProfile(app);
            app.Do("item recycler " + Index(app.Screen, "recycler", "UPDATE MUSIC PROFILES"));
            app.Until(s => s.Contains("categoriesRecyclerView"));
            // Item 0 of the categories is the artists category, which has the add_artists_button.
            app.Do("item categoriesRecyclerView 0");
            app.Until(s => s.Contains("add_artists_button"));
            app.Do("tap add_artists_button");
            app.Until(s => s.Contains("== ArtistSelectionView") && s.Contains("\"Mira Vell\""));
        }

        /// <summary>Home › Play Me "see all": the user's mixes.</summary>
        private static string OpenPlayMe(AppSession app)
        {
            app.Until(s => s.Contains("title TextView \"See all\""));
            // The See all tile is found by its title inside rvPlayMe, so its position among the
            // mixes does not matter.
            app.Do("item rvPlayMe " + Index(app.Screen, "rvPlayMe", "See all"));
            return app.Until(s => s.Contains("== AllPlayMeView") && s.Contains("\"UPDATE MUSIC PROFILES\""));
        }

        /// <summary>A user liking artists of three genres (six mixes: a "see all" tile on home), with the personas named.</summary>
        private AppSession SignedInWithMixes(out string token, params string[] personas)
        {
            string email = CloudServer.NewEmail();
            _cloud.Register(email);
            token = Token(email);
            // The account likes two artists, and each persona gets only ar-ottoline, so a
            // persona's tastes differ from the account's.
            Like(token, null, "ar-lanterns", "ar-ironfern");
            foreach (var name in personas)
            {
                // The profile_user_id from the creation answer addresses that persona's taste
                // profile in Like.
                var persona = Api(token, HttpMethod.Post, "v1/user/profiles", new JObject { ["first_name"] = name });
                Like(token, (string)persona["profile_user_id"], "ar-ottoline");
            }

            return AppSession.SignedIn(_cloud, email);
        }

        /// <summary>The index of the first item of the list that holds the text.</summary>
        private static int Index(string screen, string list, string text)
        {
            // The screen dump is indented text. A list line is followed by more deeply indented
            // lines, and the item markers "[n]" sit exactly two spaces deeper than the list.
            var lines = screen.Split('\n');
            // Requiring the list name plus a space keeps "recycler" from matching "recyclerview";
            // the first such line on the screen is used.
            int start = Array.FindIndex(lines, l => l.TrimStart().StartsWith(list + " ", StringComparison.Ordinal));
            Assert.True(start >= 0, $"no list {list} on the screen:\n{screen}");
            // Indent is the count of leading spaces of the list line, and index stays -1 until the
            // first item marker.
            int indent = lines[start].Length - lines[start].TrimStart().Length, index = -1;
            // The scan stops at the first line no deeper than the list, so text after the list is
            // never matched.
            foreach (var line in lines.Skip(start + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent))
            {
                // Only markers at indent + 2 count, so markers of a nested list deeper inside an
                // item do not change the index.
                if (line.Length - line.TrimStart().Length == indent + 2 && line.TrimStart().StartsWith("["))
                {
                    // The digits between [ and ] are parsed, so a marker holding anything other
                    // than a number throws.
                    index = int.Parse(line.TrimStart().Substring(1, line.TrimStart().IndexOf(']') - 1));
                }

                // The first line containing the text wins. For example, with "[0]" holding "Name"
                // and "[1]" holding the address, searching for the address returns 1; text that
                // appears before any marker gives -1.
                if (line.Contains(text))
                {
                    return index;
                }
            }

            throw new Xunit.Sdk.XunitException($"no item {text} in {list}:\n{screen}");
        }

        private string RegisterWithMobile(string email, string mobile)
        {
            // The password is the same one Token uses, so these accounts can also sign in through
            // Token.
            var created = Api(null, HttpMethod.Post, "v1/user", new JObject { ["email"] = email, ["password"] = "secret123", ["first_name"] = "Ann", ["last_name"] = "Lee", ["mobile_number"] = mobile });
            string token = (string)created["credentials"]["access_token"];
            // The SMS code is read from the cloud as the app (no token), then used to verify the
            // number as the new user.
            string code = (string)Api(null, HttpMethod.Get, "v1/stub/sms/" + Uri.EscapeDataString(mobile))["code"];
            Api(token, HttpMethod.Post, "v1/user/mobile/verify", new JObject { ["mobile_number"] = mobile, ["code"] = code });
            return token;
        }

        private string Token(string email)
        {
            // A password grant sent with the app's Basic header, since token is null; the answer's
            // access_token is the Bearer token for later calls.
            return (string)Api(null, HttpMethod.Post, "v1/auth/token", new JObject { ["grant_type"] = "password", ["username"] = email, ["password"] = "secret123" })["access_token"];
        }

        private void Like(string token, string profile, params string[] artists)
        {
            // A null profile writes the account's own tastes, otherwise the persona's. Each artist
            // id becomes one {"id": …} object in liked_artists.
            Api(token, HttpMethod.Post, "v1/user/tasteprofile/items" + (profile == null ? string.Empty : "?profile=" + profile),
                new JObject { ["liked_artists"] = new JArray(artists.Select(a => new JObject { ["id"] = a })) });
        }

        /// <summary>Links a music service as its sign-in page would (authorize, then sign in there).</summary>
        private void LinkService(string token, string service)
        {
            // The cloud answers with the service's authorize URL for this user.
            string url = (string)Api(token, HttpMethod.Post, $"v1/user/services/{service}/authorize")["authorize_url"];
            // Redirects are not followed, so the service's redirect and its Location header can be
            // inspected.
            using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
            // The credentials are appended with "&", so the authorize URL must already carry a
            // query string.
            var response = http.GetAsync(url + "&username=ann&password=secret").Result;
            // Without a Location header the assertion gets null and fails.
            Assert.Contains("result=success", response.Headers.Location?.ToString());
        }

        /// <summary>A cloud request as the user (token) or as the app (null); the answer must be a success.</summary>
        private JObject Api(string token, HttpMethod method, string path, JObject body = null)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(method, _cloud.Url + "/" + path);
            // Without a token the request uses Basic credentials of the app (id:secret); with one,
            // it uses Bearer.
            request.Headers.Authorization = token == null
                ? new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("id:secret")))
                : new AuthenticationHeaderValue("Bearer", token);
            if (body != null)
            {
                // A body is sent as UTF-8 JSON only when given; GET calls send none.
                request.Content = new StringContent(body.ToString(), Encoding.UTF8, "application/json");
            }

            // Send is synchronous, so every helper and test step finishes its cloud call before
            // moving on.
            var response = http.Send(request);
            string text = response.Content.ReadAsStringAsync().Result;
            // A refusal fails the test with the method, path, status and body in the message.
            Assert.True(response.IsSuccessStatusCode, $"{method} {path} refused: {response.StatusCode} {text}");
            // Every answer is parsed as a JSON object, so even a successful empty body or array
            // throws here.
            return JObject.Parse(text);
        }
    }
}
