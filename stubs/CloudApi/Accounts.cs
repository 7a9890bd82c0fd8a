// Stand-in for the maker's cloud API server (cannot be had here): accounts — registration, sign-in
// with password, mobile code or a federated token, token refresh and sign-out, password reset, user
// details, mobile number changes, profiles (personas), profile image, user config and linking of
// music services.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Raldalia.Stubs.CloudApi
{
    /// <summary>
    /// The account routes.
    /// </summary>
    public static class Accounts
    {
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$");
        private static readonly Regex NumberPattern = new Regex(@"^\+?\d{6,15}$");

        /// <summary>Service sign-in pages started by AuthorizeServiceApiRequest: state → (user, service).</summary>
        private static readonly Dictionary<string, (string User, string Service, DateTimeOffset Expires)> LinkStates =
            new Dictionary<string, (string, string, DateTimeOffset)>();

        private static Store S => Server.Store;

        /// <summary>Adds the routes.</summary>
        public static void Register()
        {
            Server.Add("POST", "v1/auth/token", Auth.Client, "LoginRequest, RefreshTokenApiRequest", Token);
            Server.Add("DELETE", "v1/auth/token", Auth.User, "SignOutApiRequest", SignOut);
            Server.Add("POST", "v1/auth/mobile/start", Auth.Client, "StartMobileLoginApiRequest", StartMobileLogin);
            Server.Add("POST", "v1/auth/federated", Auth.Client, "FederatedLoginApiRequest", Federated);
            Server.Add("POST", "v1/user", Auth.Client, "RegisterRequest", RegisterUser);
            Server.Add("GET", "v1/user", Auth.User, "GetUserDetailsApiRequest", c => Reply.Json(UserJson(c.User)));
            Server.Add("PATCH", "v1/user", Auth.User, "UpdateUserDetailsApiRequest", UpdateUser);
            Server.Add("POST", "v1/user/password/reset", Auth.Client, "PasswordResetRequest", ResetPassword);
            Server.Add("POST", "v1/user/mobile/verify", Auth.User, "VerifyMobileNumberApiRequest", VerifyMobile);
            Server.Add("GET", "v1/user/config", Auth.User, "GetUserConfigApiRequest", c => Reply.Json(c.User.Config));
            Server.Add("GET", "v1/user/profiles", Auth.User, "GetUserProfilesApiRequest",
                c => Reply.Json(new { profiles = c.User.Profiles.Select(p => ProfileJson(c.User, p)) }));
            Server.Add("POST", "v1/user/profiles", Auth.User, "CreateUserProfileApiRequest", CreateProfile);
            Server.Add("PUT", "v1/user/profiles/{id}", Auth.User, "UpdateUserProfileApiRequest", UpdateProfile);
            Server.Add("DELETE", "v1/user/profiles/{id}", Auth.User, "DeleteUserProfileApiRequest", DeleteProfile);
            Server.Add("PUT", "v1/user/image", Auth.User, "UploadProfileImageApiRequest", UploadImage);
            Server.Add("GET", "v1/images/users/{file}", Auth.None, "(profile image URIs)", GetUserImage);
            Server.Add("GET", "v1/user/services", Auth.User, "GetServiceAccountsApiRequest",
                c => Reply.Json(new { services = Content.ServicesFor(c).Select(s => Content.ServiceAccountJson(c, s)) }));
            Server.Add("DELETE", "v1/user/services/{service}", Auth.User, "RemoveServiceApiRequest", UnlinkService);
            Server.Add("POST", "v1/user/services/{service}/authorize", Auth.User, "AuthorizeServiceApiRequest", AuthorizeService);
            Server.Add("GET", "v1/services/{service}/signin", Auth.None, "(music service sign-in page)", ServiceSignIn);
            Server.Add("POST", "v1/services/{service}/signin", Auth.None, "(music service sign-in page)", ServiceSignIn);
            Server.Add("GET", "v1/stub/sms/{number}", Auth.None, "(test hook: last code sent)", LastCode);
            Server.Add("POST", "v1/stub/revoke", Auth.None, "(test hook: revoke a user's tokens)", Revoke);
        }

        /// <summary>UserInfo JSON.</summary>
        public static JObject UserJson(UserRecord u) => new JObject
        {
            ["user_id"] = u.Id,
            ["first_name"] = u.FirstName,
            ["last_name"] = u.LastName,
            ["email"] = u.Email,
            ["mobile_number"] = u.MobileNumber,
            ["image_uri"] = u.ImageUri,
            ["country_code"] = u.CountryCode,
            ["crm_email_allowed"] = u.CrmEmailAllowed
        };

        private static JObject ProfileJson(UserRecord u, ProfileRecord p) => new JObject
        {
            ["profile_user_id"] = p.Id,
            ["user_id"] = u.Id,
            ["first_name"] = p.FirstName,
            ["last_name"] = p.LastName,
            ["image_uri"] = p.ImageUri
        };

        /// <summary>POST v1/auth/token: grant_type password, mobile or refresh_token.</summary>
        private static Reply Token(Call c)
        {
            var grant = c.Str("grant_type") ?? (c.Str("refresh_token") != null ? "refresh_token" : c.Str("code") != null ? "mobile" : "password");
            switch (grant)
            {
                case "password":
                {
                    var user = S.FindByEmail(c.Str("username") ?? c.Str("email"));
                    if (user == null || !Store.CheckPassword(c.Str("password"), user.PasswordHash))
                    {
                        return Reply.Error(400, "invalid_grant", "wrong e-mail address or password");
                    }
                    return Reply.Json(S.Issue(user, c.Str("device_id"), c.Str("scope")));
                }
                case "mobile":
                {
                    var number = c.Str("mobile_number");
                    var user = S.FindByMobile(number, true);
                    if (user == null || !S.TakeCode(number, c.Str("code")))
                    {
                        return Reply.Error(400, "invalid_grant", "wrong or expired verification code");
                    }
                    if (Store.NormaliseNumber(user.PendingMobile) == Store.NormaliseNumber(number))
                    {
                        user.MobileNumber = Store.NormaliseNumber(number);
                        user.PendingMobile = null;
                    }
                    return Reply.Json(S.Issue(user, c.Str("device_id"), c.Str("scope")));
                }
                case "refresh_token":
                {
                    var fresh = S.Refresh(c.Str("refresh_token"));
                    return fresh != null ? Reply.Json(fresh) : Reply.Error(400, "invalid_grant", "refresh token unknown, revoked or expired");
                }
                default:
                    return Reply.Error(400, "unsupported_grant_type", grant);
            }
        }

        /// <summary>DELETE v1/auth/token: the caller's token pair stops working.</summary>
        private static Reply SignOut(Call c)
        {
            var access = c.Http.Request.Headers.Authorization.ToString().Substring(7).Trim();
            S.Tokens.RemoveAll(t => t.Access == access);
            S.Save();
            return Reply.Ok();
        }

        /// <summary>POST v1/auth/mobile/start: sends a code to a number that belongs to an account.</summary>
        private static Reply StartMobileLogin(Call c)
        {
            var number = Store.NormaliseNumber(c.Str("mobile_number"));
            if (number == null || !NumberPattern.IsMatch(number))
            {
                return Reply.Error(400, "invalid_number", "not a mobile number");
            }
            if (S.FindByMobile(number, true) == null)
            {
                return Reply.Error(404, "unknown_number", "no account has this number");
            }
            S.SendCode(number, "sign-in");
            return Reply.Json(new { sms_sent = true });
        }

        /// <summary>
        /// POST v1/auth/federated: signs in (or up) with a Facebook or Google token. The identity is
        /// read from the token, which the sign-in stand-ins (stubs/Android ThirdParty) build from the
        /// tester's answer (<c>ok &lt;token&gt;</c>, e.g. <c>ok ann@example.com Ann Lee</c>): a token
        /// holding an e-mail address gives that address, and any text after it the name; any other
        /// non-empty token gives <c>&lt;provider&gt;-&lt;10 hex of its SHA-256&gt;@&lt;provider&gt;.example</c>.
        /// </summary>
        private static Reply Federated(Call c)
        {
            var provider = c.Str("provider")?.ToLowerInvariant();
            var token = c.Str("token") ?? c.Str("access_token") ?? c.Str("auth_code");
            if (provider == null || !Server.Catalogue.LoginProviders.Any(p => p.Value<string>("id") == provider))
            {
                return Reply.Error(400, "invalid_provider", "unknown login provider " + provider);
            }
            if (token == null)
            {
                return Reply.Error(400, "invalid_token", "no token or auth code");
            }

            var (email, name) = IdentityFromToken(provider, token);
            var user = S.Users.FirstOrDefault(u => u.Federated.TryGetValue(provider, out var subject) && subject == email);
            var isNew = false;
            if (user == null)
            {
                user = S.FindByEmail(email);
                if (user != null && user.PasswordHash != null)
                {
                    return Reply.Error(409, "account_exists", $"{email} already has an account; sign in with its password");
                }
                if (user == null)
                {
                    user = NewUser(email, null, NameParts(name).First, NameParts(name).Last, c.Str("country_code"));
                    isNew = true;
                }
                user.Federated[provider] = email;
            }
            Server.Log($"federated sign-in with {provider}: {email}{(isNew ? " (new account)" : string.Empty)}");
            return Reply.Json(new { credentials = S.Issue(user, c.Str("device_id"), "all"), is_new_account = isNew });
        }

        private static (string Email, string Name) IdentityFromToken(string provider, string token)
        {
            var email = Regex.Match(token, @"[^@\s:|;,/]+@[^@\s:|;,/]+\.[A-Za-z]{2,}").Value;
            if (string.IsNullOrEmpty(email))
            {
                var hash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(token))).ToLowerInvariant();
                return ($"{provider}-{hash.Substring(0, 10)}@{provider}.example", null);
            }
            // Whatever follows the address (after ':' or a space) is the display name.
            var name = token.Substring(token.IndexOf(email, StringComparison.Ordinal) + email.Length).TrimStart(':', '|', ' ').Trim();
            return (email.ToLowerInvariant(), name.Length == 0 ? null : name);
        }

        private static (string First, string Last) NameParts(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return (null, null);
            }
            var cut = name.Trim().IndexOf(' ');
            return cut < 0 ? (name.Trim(), null) : (name.Trim().Substring(0, cut), name.Trim().Substring(cut + 1).Trim());
        }

        private static UserRecord NewUser(string email, string password, string first, string last, string country)
        {
            var user = new UserRecord
            {
                Id = Store.NewId("u", 5),
                Email = email?.Trim().ToLowerInvariant(),
                PasswordHash = password == null ? null : Store.HashPassword(password),
                FirstName = first,
                LastName = last,
                CountryCode = country?.ToLowerInvariant(),
                Created = DateTimeOffset.UtcNow
            };
            S.Users.Add(user);
            Server.Log($"account {user.Id} created for {user.Email ?? "(mobile)"}");
            return user;
        }

        /// <summary>
        /// POST v1/user: with e-mail and password the account is made and signed in; with a mobile
        /// number only, it waits for the code sent to that number (sign-in then uses grant_type mobile).
        /// </summary>
        private static Reply RegisterUser(Call c)
        {
            var email = c.Str("email");
            var number = Store.NormaliseNumber(c.Str("mobile_number"));
            if (email != null)
            {
                if (!EmailPattern.IsMatch(email))
                {
                    return Reply.Error(400, "invalid_email", "not an e-mail address");
                }
                var password = c.Str("password");
                if (password == null || password.Length < 6)
                {
                    return Reply.Error(422, "invalid_password", "the password needs at least 6 characters");
                }
                if (S.FindByEmail(email) != null)
                {
                    return Reply.Error(409, "account_exists", "an account with this e-mail address exists");
                }
                if (number != null && S.FindByMobile(number, false) != null)
                {
                    return Reply.Error(409, "number_used", "this mobile number belongs to another account");
                }
                var user = NewUser(email, password, c.Str("first_name"), c.Str("last_name"), c.Str("country_code"));
                user.PendingMobile = number;
                var credentials = S.Issue(user, c.Str("device_id"), c.Str("scope"));
                var sent = number != null && S.SendCode(number, "registration") != null;
                return Reply.Json(new { credentials, sms_sent = sent }, 201);
            }
            if (number == null || !NumberPattern.IsMatch(number))
            {
                return Reply.Error(400, "invalid_request", "an e-mail address or a mobile number is needed");
            }
            if (S.FindByMobile(number, false) != null)
            {
                return Reply.Error(409, "number_used", "an account with this mobile number exists");
            }
            var pending = S.Users.FirstOrDefault(u => u.MobileNumber == null && Store.NormaliseNumber(u.PendingMobile) == number)
                ?? NewUser(null, null, null, null, null);
            pending.PendingMobile = number;
            pending.FirstName = c.Str("first_name") ?? pending.FirstName;
            pending.LastName = c.Str("last_name") ?? pending.LastName;
            pending.CountryCode = c.Str("country_code")?.ToLowerInvariant() ?? pending.CountryCode;
            S.SendCode(number, "registration");
            return Reply.Json(new { sms_sent = true }, 201);
        }

        /// <summary>PATCH v1/user: e-mail, mobile number (a code goes to the new number) and marketing consent.</summary>
        private static Reply UpdateUser(Call c)
        {
            var user = c.User;
            var email = c.Str("email");
            var number = Store.NormaliseNumber(c.Str("mobile_number"));
            if (email != null)
            {
                if (!EmailPattern.IsMatch(email))
                {
                    return Reply.Error(400, "invalid_email", "not an e-mail address");
                }
                var other = S.FindByEmail(email);
                if (other != null && other != user)
                {
                    return Reply.Error(409, "email_used", "this e-mail address belongs to another account");
                }
                user.Email = email.ToLowerInvariant();
            }
            if (number != null)
            {
                if (!NumberPattern.IsMatch(number))
                {
                    return Reply.Error(400, "invalid_number", "not a mobile number");
                }
                var other = S.FindByMobile(number, false);
                if (other != null && other != user)
                {
                    return Reply.Error(409, "number_used", "this mobile number belongs to another account");
                }
                user.PendingMobile = number;
                S.SendCode(number, "change of number");
            }
            if (c.Body["crm_email_allowed"] is JValue consent && consent.Type == JTokenType.Boolean)
            {
                user.CrmEmailAllowed = (bool)consent;
            }
            foreach (var key in new[] { "first_name", "last_name" })
            {
                if (c.Str(key) != null)
                {
                    if (key == "first_name") user.FirstName = c.Str(key); else user.LastName = c.Str(key);
                }
            }
            S.Save();
            return Reply.Json(UserJson(user));
        }

        /// <summary>POST v1/user/password/reset: a temporary password is "e-mailed" (printed); unknown addresses get the same answer.</summary>
        private static Reply ResetPassword(Call c)
        {
            var user = S.FindByEmail(c.Str("email"));
            if (user != null)
            {
                var temporary = "Tmp-" + Convert.ToHexString(RandomNumberGenerator.GetBytes(4)).ToLowerInvariant();
                user.PasswordHash = Store.HashPassword(temporary);
                S.Tokens.RemoveAll(t => t.UserId == user.Id);
                S.Save();
                Server.Log($"E-mail to {user.Email}: your password was reset; sign in with the temporary password {temporary}");
            }
            else
            {
                Server.Log($"password reset asked for unknown address {c.Str("email")}: nothing sent");
            }
            return Reply.Json(new { sent = true });
        }

        /// <summary>POST v1/user/mobile/verify: confirms the pending number with its code.</summary>
        private static Reply VerifyMobile(Call c)
        {
            var number = Store.NormaliseNumber(c.Str("mobile_number"));
            var user = c.User;
            if (number == null || Store.NormaliseNumber(user.PendingMobile) != number || !S.TakeCode(number, c.Str("code")))
            {
                return Reply.Error(400, "invalid_code", "wrong or expired verification code");
            }
            user.MobileNumber = number;
            user.PendingMobile = null;
            S.Save();
            return Reply.Json(UserJson(user));
        }

        private static Reply CreateProfile(Call c)
        {
            var first = c.Str("first_name");
            if (first == null)
            {
                return Reply.Error(400, "invalid_request", "first_name is needed");
            }
            if (c.User.Profiles.Count >= 10)
            {
                return Reply.Error(409, "too_many_profiles", "an account has at most 10 profiles");
            }
            var profile = new ProfileRecord { Id = Store.NewId("p", 5), FirstName = first, LastName = c.Str("last_name") };
            c.User.Profiles.Add(profile);
            S.Save();
            return Reply.Json(ProfileJson(c.User, profile), 201);
        }

        private static Reply UpdateProfile(Call c)
        {
            var profile = c.User.Profiles.FirstOrDefault(p => p.Id == c.Route("id"));
            if (profile == null)
            {
                return Reply.Error(404, "not_found", "no such profile");
            }
            profile.FirstName = c.Body.ContainsKey("first_name") ? c.Str("first_name") : profile.FirstName;
            profile.LastName = c.Body.ContainsKey("last_name") ? c.Str("last_name") : profile.LastName;
            S.Save();
            return Reply.Json(ProfileJson(c.User, profile));
        }

        private static Reply DeleteProfile(Call c)
        {
            var profile = c.User.Profiles.FirstOrDefault(p => p.Id == c.Route("id"));
            if (profile == null)
            {
                return Reply.Error(404, "not_found", "no such profile");
            }
            c.User.Profiles.Remove(profile);
            c.User.Taste.Remove(profile.Id);
            S.Save();
            return Reply.Ok();
        }

        /// <summary>PUT v1/user/image: the body is the image (any type); answers <c>{image_uri}</c>.</summary>
        private static Reply UploadImage(Call c)
        {
            var data = c.RawBody;
            if (c.BodyToken?["image"] != null || c.BodyToken?["data"] != null)
            {
                data = Convert.FromBase64String((string)(c.BodyToken["image"] ?? c.BodyToken["data"]));
            }
            if (data.Length == 0)
            {
                return Reply.Error(400, "invalid_request", "no image");
            }
            var folder = Directory.CreateDirectory(Path.Combine(Server.DataDir, "images")).FullName;
            var ext = data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 ? "jpg" : "png";
            foreach (var old in Directory.GetFiles(folder, c.User.Id + ".*"))
            {
                File.Delete(old);
            }
            File.WriteAllBytes(Path.Combine(folder, $"{c.User.Id}.{ext}"), data);
            c.User.ImageUri = $"{c.BaseUrl}/v1/images/users/{c.User.Id}.{ext}?v={DateTimeOffset.UtcNow.ToUnixTimeSeconds()}";
            S.Save();
            return Reply.Json(new { image_uri = c.User.ImageUri });
        }

        private static Reply GetUserImage(Call c)
        {
            var name = Path.GetFileName(c.Route("file") ?? string.Empty);
            var file = Path.Combine(Server.DataDir, "images", name);
            return name.Length > 0 && File.Exists(file)
                ? Reply.Bytes(File.ReadAllBytes(file), name.EndsWith(".jpg") ? "image/jpeg" : "image/png")
                : Reply.Error(404, "not_found", "no such image");
        }

        private static Reply UnlinkService(Call c)
        {
            var service = c.Route("service")?.ToLowerInvariant();
            if (!c.User.Services.Remove(service))
            {
                return Reply.Error(404, "not_linked", $"{service} is not linked");
            }
            S.Save();
            return Reply.Ok();
        }

        /// <summary>
        /// POST v1/user/services/{service}/authorize: the sign-in page of the service (served here)
        /// and the redirect that ends it: <c>raldalia://services/{service}/linked?result=success</c>
        /// (or <c>?error=access_denied</c>).
        /// </summary>
        private static Reply AuthorizeService(Call c)
        {
            var service = Server.Catalogue.Service(c.Route("service"));
            if (service == null || !service.Value<bool>("can_sign_in"))
            {
                return Reply.Error(404, "unknown_service", "no service to sign in to with this id");
            }
            var state = Store.NewId("ls_", 8);
            LinkStates[state] = (c.User.Id, service.Value<string>("id"), DateTimeOffset.UtcNow.AddMinutes(15));
            return Reply.Json(new
            {
                authorize_url = $"{c.BaseUrl}/v1/services/{service.Value<string>("id")}/signin?state={state}",
                redirect_uri = $"raldalia://services/{service.Value<string>("id")}/linked"
            });
        }

        /// <summary>
        /// The music service's sign-in page: GET shows a form; POST (or GET with username and
        /// password in the query) links the service to the user who started it and redirects (302)
        /// to the app's redirect URI. Any non-empty username and password are accepted; <c>cancel</c>
        /// gives <c>error=access_denied</c>.
        /// </summary>
        private static Reply ServiceSignIn(Call c)
        {
            var state = c.Query("state") ?? c.Str("state");
            var service = c.Route("service");
            var redirect = $"raldalia://services/{service}/linked";
            if (state == null || !LinkStates.TryGetValue(state, out var link) || link.Expires < DateTimeOffset.UtcNow || link.Service != service)
            {
                return Reply.Text("<html><body><p>This sign-in link is unknown or has expired.</p></body></html>", "text/html; charset=utf-8", 400);
            }
            var username = c.Str("username") ?? c.Query("username");
            var password = c.Str("password") ?? c.Query("password");
            if (c.Str("cancel") != null || c.Query("cancel") != null)
            {
                LinkStates.Remove(state);
                return Redirect(c, redirect + "?error=access_denied");
            }
            if (username == null || password == null)
            {
                var name = WebUtility.HtmlEncode(Server.Catalogue.Service(service)?.Value<string>("name") ?? service);
                return Reply.Text($"<html><head><title>Sign in to {name}</title></head><body><h1>Sign in to {name}</h1>" +
                    $"<form method=\"post\"><input type=\"hidden\" name=\"state\" value=\"{state}\"/>" +
                    "<p>User name <input name=\"username\"/></p><p>Password <input name=\"password\" type=\"password\"/></p>" +
                    "<p><button type=\"submit\">Sign in</button> <button name=\"cancel\" value=\"1\">Cancel</button></p></form></body></html>",
                    "text/html; charset=utf-8");
            }
            LinkStates.Remove(state);
            var user = S.FindUser(link.User);
            if (user == null)
            {
                return Redirect(c, redirect + "?error=account_gone");
            }
            if (!user.Services.Contains(service))
            {
                user.Services.Add(service);
                S.Save();
            }
            Server.Log($"{service} linked to {user.Id} as {username}");
            return Redirect(c, redirect + "?result=success&service=" + service);
        }

        private static Reply Redirect(Call c, string location)
        {
            c.Http.Response.Headers.Location = location;
            return Reply.Text($"<html><body><a href=\"{WebUtility.HtmlEncode(location)}\">continue</a></body></html>", "text/html; charset=utf-8", 302);
        }

        /// <summary>Test hook: the code last sent to a number (for tests that cannot read standard output).</summary>
        private static Reply LastCode(Call c)
        {
            var n = Store.NormaliseNumber(c.Route("number"));
            var code = S.Codes.LastOrDefault(x => x.Number == n && x.Expires > DateTimeOffset.UtcNow);
            return code == null ? Reply.Error(404, "not_found", "no code outstanding") : Reply.Json(new { mobile_number = n, code = code.Code });
        }

        /// <summary>Test hook: <c>{email}</c> — every token of that account stops working (forces sign-out on refresh).</summary>
        private static Reply Revoke(Call c)
        {
            var user = S.FindByEmail(c.Str("email"));
            if (user == null)
            {
                return Reply.Error(404, "not_found", "no such account");
            }
            var count = S.Tokens.RemoveAll(t => t.UserId == user.Id);
            S.Save();
            Server.Log($"revoked {count} token(s) of {user.Email}");
            return Reply.Json(new { revoked = count });
        }
    }
}
