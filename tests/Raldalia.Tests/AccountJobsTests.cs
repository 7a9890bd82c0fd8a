/*
 * End-to-end account tests drive the app host through AppSession commands such as "tap", "type",
 * "item", "swipe" and "wait", and judge it by the printed screen, whose top line "== View
 * [stack: ...]" names the current view and its back stack. Most tests use the shared cloud server
 * from the "App" collection and make a fresh e-mail address so their accounts never collide. The
 * mobile-number tests start their own cloud with "--country", "cn" and dispose it at the end.
 * Accounts that must exist beforehand are made over HTTP, and codes or passwords the cloud sends
 * are read back from its process output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Raldalia.Tests
{
    /// <summary>
    /// Start, sign-up, sign-in and account jobs, run through the program as a user would:
    /// stubs/Android.Host against the cloud stand-in (a cloud placed in "cn" for the mobile-number jobs).
    /// </summary>
    [Collection("App")]
    public sealed class AccountJobsTests
    {
        /// <summary>
        /// Injected by xUnit as the "App" collection fixture, whose definition turns off parallel
        /// runs, so tests here run one at a time against one cloud process and must not expect it
        /// to be empty.
        /// </summary>
        private readonly CloudServer _cloud;

        public AccountJobsTests(CloudServer cloud)
        {
            _cloud = cloud;
        }

        [Fact]
        public void AnInterruptedSetupChatReopensWhenTheAppStartsAgain()
        {
            // The data directory is made here because AppSession deletes only its own temporary
            // directory; passing this one as RALDALIA_DATA_DIR overrides AppSession's default
            // (settings are applied last), so stored state outlives the first session.
            var data = Directory.CreateTempSubdirectory("raldalia-a1").FullName;
            var settings = new Dictionary<string, string> { ["RALDALIA_DATA_DIR"] = data };
            try
            {
                // Disposing sends the host "quit" once the setup chat shows, leaving that chat
                // unfinished.
                using (var first = AppSession.Start(_cloud, settings))
                {
                    SignUp(first, CloudServer.NewEmail("a1"));
                    first.Until(s => s.Contains("== FtuHomeView"));
                }

                using var again = AppSession.Start(_cloud, settings);
                // Until accepts either home or the setup chat, so a wrong outcome fails on this
                // assertion with the screen shown; the exact stack text also requires the setup
                // chat to be the only view.
                Assert.Contains("== FtuHomeView   [stack: FtuHomeView]", again.Until(s => s.Contains("== FtuHomeView") || s.Contains("== MainContainerView")));
            }
            finally
            {
                // Runs even when an assertion fails, removing what both sessions stored.
                Directory.Delete(data, true);
            }
        }

        [Fact]
        public void SigningUpWithEmailCreatesTheAccountAndStartsTheSetupChat()
        {
            string email = CloudServer.NewEmail("a2");
            using var app = AppSession.Start(_cloud);
            app.Until(s => s.Contains("== LoginView"));
            app.Do("type name Ann Lee");
            app.Do("type email " + email);
            app.Do("type password secret123");
            // Line returns the trimmed line that starts with "submit_button "; with the terms box
            // still unticked, that line must end in "disabled".
            Assert.EndsWith("disabled", app.Line("submit_button"));

            app.Do("tap terms_checkbox");
            app.Do("tap submit_button");

            app.Until(s => s.Contains("== FtuHomeView"));
            // \w+ stands for whatever account id the cloud logs; the address is escaped because
            // its dots are regex metacharacters.
            Assert.Matches(@"account \w+ created for " + Regex.Escape(email), _cloud.Process.Output);
        }

        [Fact]
        public void SigningUpWithAnAddressAlreadyRegisteredIsRefused()
        {
            string email = CloudServer.NewEmail("a2taken");
            // Register posts to /v1/user with the client's Basic credentials and fails the test
            // unless the cloud accepts it.
            _cloud.Register(email);
            using var app = AppSession.Start(_cloud);
            app.Until(s => s.Contains("== LoginView"));

            SignUp(app, email);

            // The dialog is printed over the login view, so both appear in the same screen.
            string screen = app.Until(s => s.Contains("dialog \"Registration failed\""));
            Assert.Contains("We found an account linked to", screen);
            Assert.Contains("== LoginView", screen);
        }

        [Fact]
        public void AWrongPasswordIsRefusedWithADialog()
        {
            string email = CloudServer.NewEmail("a3");
            _cloud.Register(email);
            using var app = AppSession.Start(_cloud);
            app.Until(s => s.Contains("== LoginView"));

            SignIn(app, email, "wrong-password");

            Assert.Contains("== LoginView", app.Until(s => s.Contains("dialog \"Sign in failed\"")));
        }

        [Fact]
        public void AResetPasswordIsSentAndSignsIn()
        {
            string email = CloudServer.NewEmail("a4");
            _cloud.Register(email);
            using var app = AppSession.Start(_cloud);
            app.Until(s => s.Contains("== LoginView"));
            app.Do("tap signin");
            app.Do("tap forgotten_password");
            app.Do("type forgottenpassword_email " + email);
            app.Do("tap submit_button");

            // The dialog text is matched by its start only; tapping "positive" closes it, and the
            // login screen printed next must hold no dialog.
            app.Until(s => s.Contains("dialog \"Forgot Password\": \"A password recovery email has been sent"));
            app.Do("tap positive");
            string login = app.Until(s => s.Contains("== LoginView"));
            Assert.DoesNotContain("dialog", login);

            // WaitFor polls the cloud's output for up to 10 seconds and returns the last matching
            // line or null; the password is the "Tmp-" token up to the next whitespace. A missing
            // mail line gives null, which the next assertion catches.
            string password = _cloud.Process.WaitFor(l => l.Contains("E-mail to " + email), 10) is string mail ? Regex.Match(mail, @"(Tmp-\S+)").Groups[1].Value : null;
            Assert.NotNull(password);
            app.Do("type email " + email);
            app.Do("type password " + password);
            app.Do("tap submit_button");
            app.Until(s => s.Contains("== MainContainerView"));
        }

        [Fact]
        public void GoogleSignInOfANewAddressMakesTheAccountAndStartsTheSetupChat()
        {
            string email = CloudServer.NewEmail("a5");
            using var app = AppSession.Start(_cloud);
            app.Until(s => s.Contains("== LoginView"));

            app.Do("item federatedProviders 1");
            app.Do("answer ok " + email + " Gina Fox");
            app.Do("tap positive");

            app.Until(s => s.Contains("== FtuHomeView"));
            // The cloud log shows which provider item 1 signed in with and that it made a new
            // account.
            Assert.Contains($"federated sign-in with google: {email} (new account)", _cloud.Process.Output);
        }

        [Fact]
        public void FacebookSignInOfAnAddressRegisteredWithAPasswordSaysTheAccountExists()
        {
            string email = CloudServer.NewEmail("a5taken");
            _cloud.Register(email);
            using var app = AppSession.Start(_cloud);
            app.Until(s => s.Contains("== LoginView"));

            app.Do("item federatedProviders 0");
            app.Do("answer ok " + email);
            app.Do("tap positive");

            Assert.Contains("== LoginView", app.Until(s => s.Contains("dialog \"Sign in failed\": \"You already have an account.\"")));
        }

        [Fact]
        public void SigningUpWithAMobileNumberVerifiesTheSmsCodeAndStartsTheSetupChat()
        {
            // This cloud is the test's own; disposing it kills its process and deletes its data.
            // The login view is awaited until it also shows the countryCode picker.
            using var cloud = CloudServer.StartWith("--country", "cn");
            // "139" followed by eight random digits, e.g. "13912345678", so runs rarely reuse a
            // number.
            string number = NewNumber();
            using var app = AppSession.Start(cloud);
            app.Until(s => s.Contains("== LoginView") && s.Contains("countryCode"));
            app.Do("tap terms_checkbox");
            app.Do("type name Li Wei");
            app.Do("type mobile " + number);
            app.Do("tap submit_button");
            // The confirm prompt must quote the number with +86 prepended, e.g. "+8613912345678".
            Assert.Contains("\"+86" + number + "\"", app.Until(s => s.Contains("confirm_button")));

            app.Do("tap confirm_button");
            app.Until(s => s.Contains("== VerifyMobileNumberView"));
            // The cloud logs the SMS as a line ending in the code, and TypeCode takes its last six
            // digits; the "(registration)" tag keeps it apart from sign-in codes sent to the same
            // number.
            TypeCode(app, cloud.Process.WaitFor(l => l.Contains($"SMS to +86{number} (registration)"), 10));
            app.Do("tap submit_button");

            app.Until(s => s.Contains("== FtuHomeView"));
        }

        [Fact]
        public void SigningUpWithANumberAlreadyRegisteredIsRefused()
        {
            using var cloud = CloudServer.StartWith("--country", "cn");
            string number = NewNumber();
            // A whole sign-up, including the SMS code, is completed on the cloud first, so the
            // app's sign-up meets an existing number.
            RegisterMobile(cloud, "+86" + number);
            using var app = AppSession.Start(cloud);
            app.Until(s => s.Contains("== LoginView") && s.Contains("countryCode"));
            app.Do("tap terms_checkbox");
            app.Do("type name Li Wei");
            app.Do("type mobile " + number);
            app.Do("tap submit_button");
            app.Until(s => s.Contains("confirm_button"));

            app.Do("tap confirm_button");

            Assert.Contains("== LoginView", app.Until(s => s.Contains("dialog \"Registration failed\": \"This mobile number already exists in our system.\"")));
        }

        [Fact]
        public void SigningInWithAMobileNumberVerifiesTheSmsCodeAndShowsHome()
        {
            using var cloud = CloudServer.StartWith("--country", "cn");
            string number = NewNumber();
            RegisterMobile(cloud, "+86" + number);
            using var app = AppSession.Start(cloud);
            app.Until(s => s.Contains("== LoginView") && s.Contains("countryCode"));
            app.Do("tap signin");
            app.Do("type mobile " + number);
            app.Do("tap submit_button");

            app.Until(s => s.Contains("== VerifyMobileNumberView"));
            TypeCode(app, cloud.Process.WaitFor(l => l.Contains($"SMS to +86{number} (sign-in)"), 10));
            app.Do("tap submit_button");

            app.Until(s => s.Contains("== MainContainerView"));
        }

        [Fact]
        public void AWrongSmsCodeIsRefused()
        {
            using var cloud = CloudServer.StartWith("--country", "cn");
            string number = NewNumber();
            RegisterMobile(cloud, "+86" + number);
            using var app = AppSession.Start(cloud);
            app.Until(s => s.Contains("== LoginView") && s.Contains("countryCode"));
            app.Do("tap signin");
            app.Do("type mobile " + number);
            app.Do("tap submit_button");
            app.Until(s => s.Contains("== VerifyMobileNumberView"));

            // A fixed code is typed in place of the one the cloud sent; the verify view must stay
            // and show the error text.
            TypeCode(app, "000000");
            app.Do("tap submit_button");

            Assert.Contains("== VerifyMobileNumberView", app.Until(s => s.Contains("could not be verfied")));
        }

        [Fact]
        public void InChineseTheGuideFollowsSignInAndItsLastPageLeadsHome()
        {
            string email = CloudServer.NewEmail("a8");
            _cloud.Register(email);
            using var app = AppSession.Start(_cloud, new Dictionary<string, string> { ["LC_ALL"] = "zh_CN.UTF-8", ["LANG"] = "zh_CN.UTF-8" });
            app.Until(s => s.Contains("== LoginView"));
            SignIn(app, email, "secret123");

            app.Until(s => s.Contains("== GuiderView"));
            // Four swipes starting from page 0 reach pages 1 to 4; each swipe's screen must report
            // the page it moved to, so the first gives "guider_viewpage ViewPager page 1".
            for (int page = 1; page < 5; page++)
            {
                Assert.Equal($"guider_viewpage ViewPager page {page}", app.Do("swipe guider_viewpage").Split('\n').Select(l => l.Trim()).First(l => l.StartsWith("guider_viewpage")));
            }

            // A finger put down on the last page and moved back to the right is no swipe onward.
            Assert.Contains("== GuiderView", app.Do("slide guider_viewpage 0.3 0"));
            // A swipe from the last page, page 4, leaves the guide, after which the stack holds
            // only MainContainerView.
            app.Do("swipe guider_viewpage");
            Assert.Contains("== MainContainerView   [stack: MainContainerView]", app.Until(s => s.Contains("== MainContainerView")));
        }

        [Fact]
        public void ThePickedDiallingCodeIsTheOneTheNumberIsSentWith()
        {
            using var cloud = CloudServer.StartWith("--country", "cn");
            using var app = AppSession.Start(cloud);
            app.Until(s => s.Contains("== LoginView") && s.Contains("countryCode"));

            string list = app.Do("tap countryCode");
            // The country list prints entries as "[n] text TextView" lines, and the index on the
            // line naming United Kingdom is fed back to "item country_codes"; with no such line,
            // the index is an empty string.
            string index = Regex.Match(list, @"\[(\d+)\] text TextView ""[^""]*United Kingdom").Groups[1].Value;
            app.Do("item country_codes " + index);
            Assert.Equal("countryCode TextView \"+44\"", app.Line("countryCode"));

            app.Do("tap terms_checkbox");
            app.Do("type name Ann Lee");
            app.Do("type mobile 7700900123");
            app.Do("tap submit_button");
            // The number goes out with the picked code rather than +86: "+44" plus "7700900123".
            Assert.Contains("\"+447700900123\"", app.Until(s => s.Contains("confirm_button")));
        }

        [Fact]
        public void SigningOutEndsTheSessionAndTheNextUserSeesOnlyTheirOwnProfile()
        {
            string first = CloudServer.NewEmail("a10"), second = CloudServer.NewEmail("a10next");
            _cloud.Register(first);
            _cloud.Register(second, firstName: "Bo", lastName: "Next");
            using var app = AppSession.SignedIn(_cloud, first);
            string profile = OpenProfile(app);

            // Index scans the profile screen and returns the nearest "[n]" marker above the "SIGN
            // OUT" text, which is the list item to pick.
            app.Do("item recycler " + Index(profile, "SIGN OUT"));

            Assert.Contains("== LoginView   [stack: LoginView]", app.Until(s => s.Contains("== LoginView")));
            // The cloud's log must show that the token DELETE succeeded with a user attached.
            Assert.Matches(@"DELETE /v1/auth/token -> 200 .*user=", _cloud.Process.Output);
            SignIn(app, second, "secret123");
            app.Until(s => s.Contains("== MainContainerView"));
            profile = OpenProfile(app);
            Assert.Contains("name TextView \"Bo Next\"", profile);
            // The first account's address must not appear in the second user's profile.
            Assert.DoesNotContain(first, profile);
        }

        [Fact]
        public void ARevokedSessionIsSignedOutWhenTheAppStartsAgain()
        {
            string email = CloudServer.NewEmail("a11");
            _cloud.Register(email);
            var data = Directory.CreateTempSubdirectory("raldalia-a11").FullName;
            var settings = new Dictionary<string, string> { ["RALDALIA_DATA_DIR"] = data };
            try
            {
                // Signing in and disposing at once leaves a stored session in the shared data
                // directory.
                using (AppSession.SignedIn(_cloud, email, settings: settings))
                {
                }

                // The revoke call is posted without client credentials, since client is false.
                Post(_cloud, "v1/stub/revoke", $"{{\"email\":\"{email}\"}}", false);

                using var again = AppSession.Start(_cloud, settings);
                Assert.Contains("== LoginView   [stack: LoginView]", again.Until(s => s.Contains("== LoginView")));
            }
            finally
            {
                Directory.Delete(data, true);
            }
        }

        /// <summary>
        /// Opens the menu, picks Profiles by its index on the current screen, and waits until the
        /// profile shows SIGN OUT; the returned screen is what Index searches.
        /// </summary>
        private static string OpenProfile(AppSession app)
        {
            app.Do("tap menu_button");
            app.Do("item recyclerview " + Index(app.Screen, "Profiles"));
            return app.Until(s => s.Contains("== UserProfileView") && s.Contains("SIGN OUT"));
        }

        private static void SignUp(AppSession app, string email)
        {
            app.Do("tap terms_checkbox");
            app.Do("type name Ann Lee");
            app.Do("type email " + email);
            app.Do("type password secret123");
            app.Do("tap submit_button");
        }

        private static void SignIn(AppSession app, string email, string password)
        {
            app.Do("tap signin");
            app.Do("type email " + email);
            app.Do("type password " + password);
            app.Do("tap submit_button");
        }

        /// <summary>Types the six digits of a code (or of the cloud's SMS line) into the verify screen's boxes.</summary>
        private static void TypeCode(AppSession app, string codeOrSms)
        {
            Assert.NotNull(codeOrSms);
            // The code is the last six digits at the very end of the input, so a line ending
            // "…482913" gives "482913"; with no match the code is empty, and code[0] throws.
            string code = Regex.Match(codeOrSms, @"(\d{6})$").Groups[1].Value;
            for (int i = 0; i < 6; i++)
            {
                // Each digit goes into its own box, digit1Text through digit6Text.
                app.Do($"type digit{i + 1}Text {code[i]}");
            }
        }

        /// <summary>The index of the list item whose text holds the given words.</summary>
        private static string Index(string screen, string text)
        {
            string found = null;
            foreach (var line in screen.Split('\n'))
            {
                var item = Regex.Match(line, @"^\s*\[(\d+)\]");
                // A line without a marker keeps the previous index, so text nested under an item
                // maps to that item's number.
                found = item.Success ? item.Groups[1].Value : found;
                // The text must be a whole quoted value, so "Profiles" does not match a longer
                // label that contains it.
                if (line.Contains("\"" + text + "\""))
                {
                    return found;
                }
            }

            // When nothing matches, the exception carries the whole screen so the failure shows
            // what was there.
            throw new InvalidOperationException("no item " + text + " on:\n" + screen);
        }

        private static string NewNumber() => "139" + Random.Shared.Next(10000000, 99999999);

        /// <summary>Makes an account for a mobile number on the cloud, as another phone would: sign-up, then the SMS code.</summary>
        private static void RegisterMobile(CloudServer cloud, string number)
        {
            // client true adds the Basic client credentials that both the sign-up and the token
            // call are made with.
            Post(cloud, "v1/user", $"{{\"mobile_number\":\"{number}\",\"first_name\":\"Li\",\"last_name\":\"Wei\"}}", true);
            string code = cloud.Process.WaitFor(l => l.Contains($"SMS to {number} (registration)"), 10);
            // The last six characters of the SMS line are the code, sent back with grant_type
            // mobile to finish the registration.
            Post(cloud, "v1/auth/token", $"{{\"grant_type\":\"mobile\",\"mobile_number\":\"{number}\",\"code\":\"{code.Substring(code.Length - 6)}\"}}", true);
        }

        private static void Post(CloudServer cloud, string path, string json, bool client)
        {
            using var http = new HttpClient();
            var request = new HttpRequestMessage(HttpMethod.Post, cloud.Url + "/" + path) { Content = new StringContent(json, Encoding.UTF8, "application/json") };
            if (client)
            {
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes("id:secret")));
            }

            // Send is the synchronous HttpClient call; any status that is not a success fails the
            // test, with the path in the message.
            Assert.True(http.Send(request).IsSuccessStatusCode, path + " refused");
        }
    }
}
