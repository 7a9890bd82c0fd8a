// Stand-in for the maker's cloud API server (cannot be had here): the state it keeps for users —
// accounts, tokens, verification codes, profiles, taste profiles, linked services, speakers and
// playables — in one JSON file under the data folder, so that it survives a restart.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Raldalia.Stubs.CloudApi
{
    /// <summary>An account.</summary>
    public sealed class UserRecord
    {
        /// <summary>User id, e.g. "u3f9c1a".</summary>
        public string Id { get; set; }
        /// <summary>E-mail address (lower case), or null for a mobile-only account.</summary>
        public string Email { get; set; }
        /// <summary>"salt:hash" (PBKDF2), or null when the account has no password.</summary>
        public string PasswordHash { get; set; }
        /// <summary>First name.</summary>
        public string FirstName { get; set; }
        /// <summary>Last name.</summary>
        public string LastName { get; set; }
        /// <summary>Verified mobile number.</summary>
        public string MobileNumber { get; set; }
        /// <summary>Mobile number waiting for its code (registration or change of number).</summary>
        public string PendingMobile { get; set; }
        /// <summary>Country code given at registration (territory for config).</summary>
        public string CountryCode { get; set; }
        /// <summary>Profile image URI, once uploaded.</summary>
        public string ImageUri { get; set; }
        /// <summary>Marketing e-mail consent.</summary>
        public bool? CrmEmailAllowed { get; set; }
        /// <summary>When the account was made.</summary>
        public DateTimeOffset Created { get; set; }
        /// <summary>Federated identities: provider → subject.</summary>
        public Dictionary<string, string> Federated { get; set; } = new Dictionary<string, string>();
        /// <summary>Extra listener profiles (personas).</summary>
        public List<ProfileRecord> Profiles { get; set; } = new List<ProfileRecord>();
        /// <summary>Ids of the music services the user has linked.</summary>
        public List<string> Services { get; set; } = new List<string>();
        /// <summary>Speaker registrations (the body of RegisterDeviceApiRequest) by device id.</summary>
        public Dictionary<string, JObject> Devices { get; set; } = new Dictionary<string, JObject>();
        /// <summary>Taste profiles by profile id (the user id for the account's own).</summary>
        public Dictionary<string, TasteRecord> Taste { get; set; } = new Dictionary<string, TasteRecord>();
        /// <summary>User configuration (GetUserConfigApiRequest).</summary>
        public Dictionary<string, string> Config { get; set; } = new Dictionary<string, string> { ["sendlogs"] = "true" };
    }

    /// <summary>A listener profile (persona) of an account.</summary>
    public sealed class ProfileRecord
    {
        /// <summary>Profile id.</summary>
        public string Id { get; set; }
        /// <summary>First name.</summary>
        public string FirstName { get; set; }
        /// <summary>Last name.</summary>
        public string LastName { get; set; }
        /// <summary>Image URI.</summary>
        public string ImageUri { get; set; }
    }

    /// <summary>What a profile likes and dislikes.</summary>
    public sealed class TasteRecord
    {
        /// <summary>Liked artists: <c>{id, type:"artist", service?, name?}</c>.</summary>
        public List<JObject> Artists { get; set; } = new List<JObject>();
        /// <summary>Liked service content (albums, playlists, tracks, stations): <c>{id, type, service, name?}</c>.</summary>
        public List<JObject> Content { get; set; } = new List<JObject>();
        /// <summary>Disliked tracks as "service/id".</summary>
        public List<string> Dislikes { get; set; } = new List<string>();
        /// <summary>Selected genre ids.</summary>
        public List<string> Genres { get; set; } = new List<string>();
    }

    /// <summary>An issued token pair.</summary>
    public sealed class TokenRecord
    {
        /// <summary>Access token.</summary>
        public string Access { get; set; }
        /// <summary>Refresh token.</summary>
        public string Refresh { get; set; }
        /// <summary>Owner.</summary>
        public string UserId { get; set; }
        /// <summary>Device the sign-in came from.</summary>
        public string DeviceId { get; set; }
        /// <summary>When the access token stops working.</summary>
        public DateTimeOffset AccessExpires { get; set; }
        /// <summary>When the refresh token stops working.</summary>
        public DateTimeOffset RefreshExpires { get; set; }
    }

    /// <summary>A verification code sent "by SMS" (printed on standard output).</summary>
    public sealed class CodeRecord
    {
        /// <summary>Mobile number.</summary>
        public string Number { get; set; }
        /// <summary>Six digits.</summary>
        public string Code { get; set; }
        /// <summary>Expiry.</summary>
        public DateTimeOffset Expires { get; set; }
    }

    /// <summary>
    /// All kept state, saved to <c>accounts.json</c> in the data folder after every change.
    /// </summary>
    public sealed class Store
    {
        private string _file;

        /// <summary>Accounts.</summary>
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();
        /// <summary>Issued tokens.</summary>
        public List<TokenRecord> Tokens { get; set; } = new List<TokenRecord>();
        /// <summary>Outstanding verification codes.</summary>
        public List<CodeRecord> Codes { get; set; } = new List<CodeRecord>();
        /// <summary>Speaker ownership: device id → user id.</summary>
        public Dictionary<string, string> Owners { get; set; } = new Dictionary<string, string>();
        /// <summary>Playables made for users, by id.</summary>
        public Dictionary<string, JObject> Playables { get; set; } = new Dictionary<string, JObject>();

        /// <summary>Access token lifetime in seconds.</summary>
        [JsonIgnore]
        public int AccessLifetime { get; private set; } = 3600;

        /// <summary>Refresh tokens live this long.</summary>
        [JsonIgnore]
        public static readonly TimeSpan RefreshLifetime = TimeSpan.FromDays(30);

        /// <summary>Loads the state from the data folder (or starts empty).</summary>
        public static Store Load(string dataDir, int accessLifetime)
        {
            var file = Path.Combine(dataDir, "accounts.json");
            var store = File.Exists(file) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(file)) ?? new Store() : new Store();
            store._file = file;
            store.AccessLifetime = accessLifetime;
            return store;
        }

        /// <summary>Writes the state (dropping dead tokens and codes first).</summary>
        public void Save()
        {
            var now = DateTimeOffset.UtcNow;
            Tokens.RemoveAll(t => t.RefreshExpires <= now);
            Codes.RemoveAll(c => c.Expires <= now);
            var temp = _file + ".tmp";
            File.WriteAllText(temp, JsonConvert.SerializeObject(this, Formatting.Indented));
            File.Move(temp, _file, true);
        }

        /// <summary>A short random id or token with a prefix.</summary>
        public static string NewId(string prefix, int bytes = 6) =>
            prefix + Convert.ToHexString(RandomNumberGenerator.GetBytes(bytes)).ToLowerInvariant();

        /// <summary>The user whose unexpired access token this is; otherwise null with the reason.</summary>
        public UserRecord UserForAccessToken(string access, out string refusal)
        {
            var token = Tokens.FirstOrDefault(t => t.Access == access);
            refusal = token == null ? "unknown access token" : token.AccessExpires <= DateTimeOffset.UtcNow ? "access token expired" : null;
            var user = refusal == null ? FindUser(token.UserId) : null;
            if (refusal == null && user == null)
            {
                refusal = "account no longer exists";
            }
            return user;
        }

        /// <summary>Issues a token pair and returns the token response the app reads as UserCredentials.</summary>
        public JObject Issue(UserRecord user, string deviceId, string scope)
        {
            var now = DateTimeOffset.UtcNow;
            var token = new TokenRecord
            {
                Access = NewId("at_", 12),
                Refresh = NewId("rt_", 16),
                UserId = user.Id,
                DeviceId = deviceId,
                AccessExpires = now.AddSeconds(AccessLifetime),
                RefreshExpires = now + RefreshLifetime
            };
            Tokens.Add(token);
            Save();
            return TokenJson(token, scope);
        }

        /// <summary>The token response: <c>{user_id, access_token, refresh_token, token_type, expires_in, scope}</c>.</summary>
        public JObject TokenJson(TokenRecord token, string scope) => new JObject
        {
            ["user_id"] = token.UserId,
            ["access_token"] = token.Access,
            ["refresh_token"] = token.Refresh,
            ["token_type"] = "Bearer",
            ["expires_in"] = Math.Max(0, (int)(token.AccessExpires - DateTimeOffset.UtcNow).TotalSeconds),
            ["scope"] = scope ?? "all"
        };

        /// <summary>Exchanges a refresh token for a new pair (the old pair stops working); null when refused.</summary>
        public JObject Refresh(string refresh)
        {
            var old = Tokens.FirstOrDefault(t => t.Refresh == refresh && t.RefreshExpires > DateTimeOffset.UtcNow);
            var user = old == null ? null : FindUser(old.UserId);
            if (user == null)
            {
                return null;
            }
            Tokens.Remove(old);
            return Issue(user, old.DeviceId, "all");
        }

        /// <summary>Finds a user by id.</summary>
        public UserRecord FindUser(string id) => Users.FirstOrDefault(u => u.Id == id);

        /// <summary>Finds a user by e-mail (case-insensitive).</summary>
        public UserRecord FindByEmail(string email) =>
            email == null ? null : Users.FirstOrDefault(u => string.Equals(u.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));

        /// <summary>Finds a user by verified or pending mobile number.</summary>
        public UserRecord FindByMobile(string number, bool includePending)
        {
            var n = NormaliseNumber(number);
            return n == null ? null : Users.FirstOrDefault(u => NormaliseNumber(u.MobileNumber) == n || (includePending && NormaliseNumber(u.PendingMobile) == n));
        }

        /// <summary>Mobile numbers compare without spaces, dashes and brackets.</summary>
        public static string NormaliseNumber(string number)
        {
            var n = number == null ? null : new string(number.Where(c => char.IsDigit(c) || c == '+').ToArray());
            return string.IsNullOrEmpty(n) ? null : n;
        }

        /// <summary>"salt:hash" for a password.</summary>
        public static string HashPassword(string password)
        {
            var salt = RandomNumberGenerator.GetBytes(16);
            return Convert.ToBase64String(salt) + ":" + Convert.ToBase64String(Derive(password, salt));
        }

        /// <summary>True when the password matches the stored hash.</summary>
        public static bool CheckPassword(string password, string stored)
        {
            var parts = stored?.Split(':');
            return parts?.Length == 2 && password != null
                && CryptographicOperations.FixedTimeEquals(Derive(password, Convert.FromBase64String(parts[0])), Convert.FromBase64String(parts[1]));
        }

        private static byte[] Derive(string password, byte[] salt) =>
            Rfc2898DeriveBytes.Pbkdf2(Encoding.UTF8.GetBytes(password), salt, 10000, HashAlgorithmName.SHA256, 32);

        /// <summary>Makes a six-digit code for a number, prints it as the "SMS", and keeps it for ten minutes.</summary>
        public string SendCode(string number, string purpose)
        {
            var n = NormaliseNumber(number);
            var code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
            Codes.RemoveAll(c => c.Number == n);
            Codes.Add(new CodeRecord { Number = n, Code = code, Expires = DateTimeOffset.UtcNow.AddMinutes(10) });
            Save();
            Server.Log($"SMS to {n} ({purpose}): your Raldalia verification code is {code}");
            return code;
        }

        /// <summary>True (and the code is used up) when the code is right for the number.</summary>
        public bool TakeCode(string number, string code)
        {
            var n = NormaliseNumber(number);
            var match = Codes.FirstOrDefault(c => c.Number == n && c.Code == code?.Trim() && c.Expires > DateTimeOffset.UtcNow);
            if (match != null)
            {
                Codes.Remove(match);
            }
            return match != null;
        }

        /// <summary>The taste record of a profile (the account's own when the id is empty), made on demand.</summary>
        public TasteRecord TasteOf(UserRecord user, string profileId)
        {
            var key = string.IsNullOrEmpty(profileId) ? user.Id : profileId;
            if (!user.Taste.TryGetValue(key, out var taste))
            {
                taste = new TasteRecord();
                user.Taste[key] = taste;
            }
            return taste;
        }
    }
}
