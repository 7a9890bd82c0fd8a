// Stand-in for the maker's cloud API server (cannot be had here): the web host on loopback, the route
// table with its auth rules, request logging and the reply helpers. The routes are in Accounts.cs,
// Content.cs and Devices.cs; the state they keep is in Store.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Raldalia.Stubs.CloudApi
{
    /// <summary>
    /// Who may call a route: nobody in particular, the app with its client credentials (HTTP Basic),
    /// a signed-in user (Bearer access token), or either of the two.
    /// </summary>
    public enum Auth
    {
        None,
        Client,
        User,
        UserOrClient
    }

    /// <summary>
    /// One request as a route handler sees it: the HTTP context, the caller and the parsed body.
    /// </summary>
    public sealed class Call
    {
        /// <summary>The HTTP context.</summary>
        public HttpContext Http { get; init; }

        /// <summary>The signed-in user (null on client-authenticated or open calls).</summary>
        public UserRecord User { get; set; }

        /// <summary>The JSON (or form) body as an object; empty when there is none.</summary>
        public JObject Body { get; init; }

        /// <summary>The body as parsed JSON of any shape (e.g. an array), or null.</summary>
        public JToken BodyToken { get; init; }

        /// <summary>The raw body bytes.</summary>
        public byte[] RawBody { get; init; }

        /// <summary>A route value, decoded.</summary>
        public string Route(string name) =>
            Http.Request.RouteValues.TryGetValue(name, out var value) ? value?.ToString() : null;

        /// <summary>A query value, or null when missing or empty.</summary>
        public string Query(string name)
        {
            var value = Http.Request.Query[name].ToString();
            return string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>A numeric query value, or the fallback.</summary>
        public int QueryInt(string name, int fallback) => int.TryParse(Query(name), out var n) ? n : fallback;

        /// <summary>A string member of the body, or null when missing, null or empty.</summary>
        public string Str(string key)
        {
            var token = Body[key];
            var text = token == null || token.Type == JTokenType.Null ? null : token.ToString().Trim();
            return string.IsNullOrEmpty(text) ? null : text;
        }

        /// <summary>The URL this server was reached at, e.g. http://127.0.0.1:5080.</summary>
        public string BaseUrl => $"{Http.Request.Scheme}://{Http.Request.Host}";

        /// <summary>The language asked for: the lang query, else Accept-Language, else "en" (two letters).</summary>
        public string Language
        {
            get
            {
                var lang = Query("lang") ?? Http.Request.Headers.AcceptLanguage.ToString().Split(',')[0].Trim();
                return string.IsNullOrEmpty(lang) || lang.Length < 2 ? "en" : lang.Substring(0, 2).ToLowerInvariant();
            }
        }
    }

    /// <summary>
    /// What a handler answers: a status, a content type and the body bytes.
    /// </summary>
    public sealed class Reply
    {
        /// <summary>HTTP status.</summary>
        public int Status { get; init; } = 200;

        /// <summary>Content type of <see cref="Data"/>.</summary>
        public string ContentType { get; init; }

        /// <summary>Body bytes (may be empty).</summary>
        public byte[] Data { get; init; } = Array.Empty<byte>();

        /// <summary>A JSON body (null members left out, also inside JSON objects built by hand).</summary>
        public static Reply Json(object value, int status = 200) => new Reply
        {
            Status = status,
            ContentType = "application/json; charset=utf-8",
            Data = Encoding.UTF8.GetBytes(Strip(JToken.FromObject(value, JsonSerializer.Create(Server.JsonSettings))).ToString(Formatting.None))
        };

        private static JToken Strip(JToken token)
        {
            foreach (var property in token.SelectTokens("$..*").OfType<JValue>().Where(v => v.Type == JTokenType.Null && v.Parent is JProperty)
                .Select(v => (JProperty)v.Parent).ToList())
            {
                property.Remove();
            }
            return token;
        }

        /// <summary>A success that carries nothing but <c>{"ok":true}</c>.</summary>
        public static Reply Ok() => Json(new { ok = true });

        /// <summary>An error body in the OAuth style: <c>{"error","error_description"}</c>.</summary>
        public static Reply Error(int status, string error, string description = null) =>
            Json(new { error, error_description = description }, status);

        /// <summary>A text body.</summary>
        public static Reply Text(string text, string contentType = "text/plain; charset=utf-8", int status = 200) =>
            new Reply { Status = status, ContentType = contentType, Data = Encoding.UTF8.GetBytes(text) };

        /// <summary>A binary body.</summary>
        public static Reply Bytes(byte[] data, string contentType) => new Reply { ContentType = contentType, Data = data };
    }

    /// <summary>One route: verb, path template, auth, the request classes it serves, the handler.</summary>
    public sealed class RouteEntry
    {
        /// <summary>HTTP verb.</summary>
        public string Verb { get; init; }

        /// <summary>Path template relative to the base URL, e.g. <c>v1/user/profiles/{id}</c>.</summary>
        public string Path { get; init; }

        /// <summary>Who may call it.</summary>
        public Auth Auth { get; init; }

        /// <summary>The app's request classes served here (for the route table).</summary>
        public string Classes { get; init; }

        /// <summary>The handler; runs under <see cref="Server.Gate"/>.</summary>
        public Func<Call, Reply> Handler { get; init; }
    }

    /// <summary>
    /// The route table and the pieces every route shares.
    /// </summary>
    public static class Server
    {
        /// <summary>Every route, in registration order.</summary>
        public static readonly List<RouteEntry> Routes = new List<RouteEntry>();

        /// <summary>One request at a time touches the state.</summary>
        public static readonly object Gate = new object();

        /// <summary>Reply serialisation: nulls left out, ISO dates.</summary>
        public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        /// <summary>The accounts and everything users keep.</summary>
        public static Store Store { get; set; }

        /// <summary>The music catalogue and the other shipped data.</summary>
        public static Catalogue Catalogue { get; set; }

        /// <summary>The data folder.</summary>
        public static string DataDir { get; set; }

        /// <summary>Adds a route.</summary>
        public static void Add(string verb, string path, Auth auth, string classes, Func<Call, Reply> handler) =>
            Routes.Add(new RouteEntry { Verb = verb, Path = path, Auth = auth, Classes = classes, Handler = handler });

        /// <summary>Writes one line to standard output, with the time.</summary>
        public static void Log(string line) => Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");

        /// <summary>
        /// Runs one request: reads the body, checks the caller against the route's auth, runs the
        /// handler under the gate and writes the reply; logs it in one line.
        /// </summary>
        public static async Task Handle(HttpContext http, RouteEntry route)
        {
            var started = DateTime.UtcNow;
            var reply = default(Reply);
            var who = "-";
            try
            {
                var (raw, token, body) = await ReadBody(http);
                var call = new Call { Http = http, RawBody = raw, BodyToken = token, Body = body ?? new JObject() };
                lock (Gate)
                {
                    reply = Authorise(call, route.Auth, out who) ?? route.Handler(call);
                }
            }
            catch (JsonException ex)
            {
                reply = Reply.Error(400, "invalid_request", "body is not valid JSON: " + ex.Message);
            }
            catch (Exception ex)
            {
                Log("handler failed: " + ex);
                reply = Reply.Error(500, "server_error", ex.Message);
            }

            http.Response.StatusCode = reply.Status;
            if (reply.ContentType != null)
            {
                http.Response.ContentType = reply.ContentType;
            }
            if (reply.Status == 401)
            {
                http.Response.Headers.WWWAuthenticate = "Bearer realm=\"raldalia\", error=\"invalid_token\"";
            }
            await http.Response.Body.WriteAsync(reply.Data);
            var ms = (int)(DateTime.UtcNow - started).TotalMilliseconds;
            Log($"{http.Request.Method} {http.Request.Path}{http.Request.QueryString} -> {reply.Status} {ms}ms {who} ({route.Classes})");
        }

        private static async Task<(byte[] raw, JToken token, JObject body)> ReadBody(HttpContext http)
        {
            using var buffer = new MemoryStream();
            await http.Request.Body.CopyToAsync(buffer);
            var raw = buffer.ToArray();
            var type = http.Request.ContentType ?? string.Empty;
            if (raw.Length == 0)
            {
                return (raw, null, null);
            }
            if (type.StartsWith("application/x-www-form-urlencoded", StringComparison.OrdinalIgnoreCase))
            {
                var form = new JObject();
                foreach (var pair in Encoding.UTF8.GetString(raw).Split('&', StringSplitOptions.RemoveEmptyEntries))
                {
                    var cut = pair.IndexOf('=');
                    var key = WebUtility.UrlDecode(cut < 0 ? pair : pair.Substring(0, cut));
                    form[key] = cut < 0 ? string.Empty : WebUtility.UrlDecode(pair.Substring(cut + 1));
                }
                return (raw, form, form);
            }
            if (type.Contains("json", StringComparison.OrdinalIgnoreCase) || type.Length == 0)
            {
                var text = Encoding.UTF8.GetString(raw).Trim();
                if (text.StartsWith("{") || text.StartsWith("[") || type.Length > 0)
                {
                    var token = JToken.Parse(text);
                    return (raw, token, token as JObject);
                }
            }
            return (raw, null, null);
        }

        /// <summary>
        /// Bearer tokens must be known and unexpired; Basic client credentials must carry a client id
        /// (any id and secret are accepted: the app ships placeholders). Returns a 401 reply or null.
        /// </summary>
        private static Reply Authorise(Call call, Auth auth, out string who)
        {
            who = "-";
            var header = call.Http.Request.Headers.Authorization.ToString();
            var client = false;
            string refusal = null;
            if (header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
            {
                call.User = Store.UserForAccessToken(header.Substring(7).Trim(), out refusal);
                who = call.User != null ? "user=" + call.User.Id : "bearer:" + refusal;
            }
            else if (header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
            {
                try
                {
                    var pair = Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                    client = pair.Contains(':');
                    who = client ? "client=" + pair.Substring(0, pair.IndexOf(':')) : "client:malformed";
                }
                catch (FormatException)
                {
                    who = "client:malformed";
                }
            }

            switch (auth)
            {
                case Auth.User when call.User == null:
                    return Reply.Error(401, "invalid_token", refusal ?? "a user access token is needed (Authorization: Bearer)");
                case Auth.Client when call.User == null && !client:
                case Auth.UserOrClient when call.User == null && !client:
                    return Reply.Error(401, refusal != null ? "invalid_token" : "invalid_client",
                        refusal ?? "client credentials (Authorization: Basic) or a user access token are needed");
                default:
                    return null;
            }
        }

        /// <summary>The route table as markdown (class, verb, path, auth).</summary>
        public static string RouteTable()
        {
            var text = new StringBuilder();
            text.AppendLine("| request class(es) | verb | path | auth |");
            text.AppendLine("|---|---|---|---|");
            foreach (var route in Routes)
            {
                var auth = route.Auth switch
                {
                    Auth.User => "user (Bearer)",
                    Auth.Client => "client (Basic) or user",
                    Auth.UserOrClient => "user or client",
                    _ => "none"
                };
                text.AppendLine($"| {route.Classes} | {route.Verb} | `{route.Path}` | {auth} |");
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// Starts the server: <c>--urls http://127.0.0.1:5080</c> (loopback only; port 0 picks a free
    /// port), <c>--data &lt;folder&gt;</c>, <c>--catalogue &lt;file&gt;</c>, <c>--token-lifetime &lt;seconds&gt;</c>,
    /// <c>--country &lt;territory&gt;</c> (where loopback callers are placed), <c>--routes</c> (print the route
    /// table and exit).
    /// </summary>
    public static class Program
    {
        private const string Usage =
            "usage: CloudApi [--urls http://127.0.0.1:5080] [--data <folder>] [--catalogue <file>] [--country gb|de|se|cn] [--token-lifetime <seconds>] [--routes]";

        /// <summary>Entry point.</summary>
        public static int Main(string[] args)
        {
            var urls = "http://127.0.0.1:5080";
            var data = Path.Combine(Path.GetTempPath(), "raldalia-cloudapi");
            var catalogue = Path.Combine(AppContext.BaseDirectory, "catalogue.json");
            var lifetime = 3600;
            var printRoutes = false;
            string country = null;
            for (var i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
                switch (args[i])
                {
                    case "--urls": urls = Next(); break;
                    case "--data": data = Next(); break;
                    case "--catalogue": catalogue = Next(); break;
                    case "--token-lifetime": lifetime = int.Parse(Next()); break;
                    case "--country": country = Next().ToLowerInvariant(); break;
                    case "--routes": printRoutes = true; break;
                    default:
                        Console.Error.WriteLine($"unknown argument {args[i]}\n{Usage}");
                        return 2;
                }
            }

            foreach (var url in urls.Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Uri.TryCreate(url.Trim(), UriKind.Absolute, out var uri) || !IsLoopback(uri.Host))
                {
                    Console.Error.WriteLine($"refusing to bind {url}: only loopback addresses (127.0.0.0/8, [::1], localhost) are allowed");
                    return 2;
                }
            }

            Directory.CreateDirectory(data);
            Server.DataDir = Path.GetFullPath(data);
            Server.Catalogue = Catalogue.Load(catalogue);
            if (country != null)
            {
                if (!Server.Catalogue.KnowsTerritory(country))
                {
                    Console.Error.WriteLine($"unknown territory {country}: catalogue.json lists {string.Join(", ", ((JObject)Server.Catalogue.Root["territories"]).Properties().Select(p => p.Name))}");
                    return 2;
                }
                Server.Catalogue.DefaultTerritory = country;
            }
            Server.Store = Store.Load(Server.DataDir, lifetime);
            Accounts.Register();
            Content.Register();
            Devices.Register();
            if (printRoutes)
            {
                Console.Write(Server.RouteTable());
                return 0;
            }

            var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.ClearProviders();
            builder.WebHost.UseUrls(urls);
            var app = builder.Build();
            foreach (var route in Server.Routes)
            {
                var entry = route;
                app.MapMethods("/" + entry.Path, new[] { entry.Verb }, http => Server.Handle(http, entry));
            }
            app.MapFallback(async http =>
            {
                http.Response.StatusCode = 404;
                await http.Response.WriteAsJsonAsync(new { error = "not_found", error_description = "no such route" });
                Server.Log($"{http.Request.Method} {http.Request.Path}{http.Request.QueryString} -> 404 (no route)");
            });

            app.Start();
            var addresses = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()?.Addresses;
            foreach (var address in addresses ?? Array.Empty<string>())
            {
                Console.WriteLine($"Now listening on: {address}");
            }
            Console.WriteLine($"Data folder: {Server.DataDir}; catalogue: {Path.GetFullPath(catalogue)}; access tokens live {lifetime} s");
            app.WaitForShutdown();
            Server.Store.Save();
            return 0;
        }

        private static bool IsLoopback(string host)
        {
            host = host.Trim('[', ']');
            return host.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || (IPAddress.TryParse(host, out var ip) && IPAddress.IsLoopback(ip));
        }
    }
}
