// Stand-in for the maker's cloud API server (cannot be had here): the music side — app config per
// territory and language, the catalogue (catalogue.json: artists, albums, tracks, playlists, radio,
// services), home and artist views, search, listings, recommendations, Play Me mixes, playables,
// taste profiles, remote devices of a service and remote playback, help, documents and images.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace Raldalia.Stubs.CloudApi
{
    /// <summary>
    /// The shipped data (catalogue.json), indexed. Tracks are made from the albums: track n of album
    /// <c>al-x</c> is <c>tr-x-n</c>.
    /// </summary>
    public sealed class Catalogue
    {
        /// <summary>The whole file.</summary>
        public JObject Root { get; private set; }
        /// <summary>Music services.</summary>
        public List<JObject> Services { get; private set; }
        /// <summary>Federated login providers with their scopes.</summary>
        public List<JObject> LoginProviders { get; private set; }
        /// <summary>Genres.</summary>
        public List<JObject> Genres { get; private set; }
        /// <summary>Artists, most popular first.</summary>
        public List<JObject> Artists { get; private set; }
        /// <summary>Albums.</summary>
        public List<JObject> Albums { get; private set; }
        /// <summary>Tracks (from the albums).</summary>
        public List<JObject> Tracks { get; private set; } = new List<JObject>();
        /// <summary>Playlists.</summary>
        public List<JObject> Playlists { get; private set; }
        /// <summary>Radio groups and stations.</summary>
        public List<JObject> Radio { get; private set; }
        /// <summary>Territory used when the caller's is unknown (the IP map answers it for loopback callers).</summary>
        public string DefaultTerritory { get; set; }

        private readonly Dictionary<string, JObject> _byId = new Dictionary<string, JObject>();

        /// <summary>Reads and indexes the file.</summary>
        public static Catalogue Load(string file)
        {
            var root = JObject.Parse(File.ReadAllText(file));
            List<JObject> List(string key) => (root[key] as JArray ?? new JArray()).OfType<JObject>().ToList();
            var c = new Catalogue
            {
                Root = root,
                Services = List("services"),
                LoginProviders = List("login_providers"),
                Genres = List("genres"),
                Artists = List("artists").OrderByDescending(a => a.Value<int>("popularity")).ToList(),
                Albums = List("albums"),
                Playlists = List("playlists"),
                Radio = List("radio"),
                DefaultTerritory = root.Value<string>("default_territory") ?? "gb"
            };
            foreach (var album in c.Albums)
            {
                var ids = new JArray();
                var n = 0;
                foreach (var t in album["tracks"].OfType<JArray>())
                {
                    var id = $"tr-{album.Value<string>("id").Substring(3)}-{++n}";
                    ids.Add(id);
                    c.Tracks.Add(new JObject
                    {
                        ["id"] = id, ["name"] = t[0], ["duration"] = t[1], ["available"] = t.Count < 3 || (bool)t[2],
                        ["service"] = album["service"], ["album"] = album["id"], ["artist"] = album["artist"], ["kind"] = "track"
                    });
                }
                album["track_ids"] = ids;
                album["kind"] = "album";
            }
            foreach (var (list, kind) in new[] { (c.Artists, "artist"), (c.Playlists, "playlist"), (c.Radio, "radio") })
            {
                list.ForEach(x => x["kind"] = kind);
            }
            foreach (var item in c.Artists.Concat(c.Albums).Concat(c.Tracks).Concat(c.Playlists).Concat(c.Radio))
            {
                c._byId[item.Value<string>("id")] = item;
            }
            return c;
        }

        /// <summary>Any catalogue item by id, or null.</summary>
        public JObject Get(string id) => id != null && _byId.TryGetValue(id, out var item) ? item : null;

        /// <summary>A service by id or by name without spaces (case-insensitive), or null.</summary>
        public JObject Service(string id) => Services.FirstOrDefault(s => string.Equals(s.Value<string>("id"), id, StringComparison.OrdinalIgnoreCase)
            || string.Equals(s.Value<string>("name").Replace(" ", string.Empty), id?.Replace(" ", string.Empty), StringComparison.OrdinalIgnoreCase));

        /// <summary>A territory's entry (the default one when unknown) and its code.</summary>
        public (string Code, JObject Data) Territory(string code)
        {
            var all = (JObject)Root["territories"];
            code = code?.ToLowerInvariant();
            return code != null && all[code] is JObject data ? (code, data) : (DefaultTerritory, (JObject)all[DefaultTerritory]);
        }

        /// <summary>True when the territory code is listed.</summary>
        public bool KnowsTerritory(string code) => code != null && Root["territories"]?[code.ToLowerInvariant()] != null;

        /// <summary>Tracks of an album or playlist, in order.</summary>
        public List<JObject> TracksOf(JObject listing) =>
            (listing["track_ids"] ?? listing["tracks"]).Select(t => Get((string)t)).Where(t => t != null).ToList();

        /// <summary>Tracks by an artist (album order).</summary>
        public List<JObject> TracksBy(string artistId) => Tracks.Where(t => t.Value<string>("artist") == artistId).ToList();

        /// <summary>Genres of an artist.</summary>
        public List<string> GenresOf(string artistId) => Get(artistId)?["genres"]?.Values<string>().ToList() ?? new List<string>();

        /// <summary>A genre's display name.</summary>
        public string GenreName(string id) => Genres.FirstOrDefault(g => g.Value<string>("id") == id)?.Value<string>("name") ?? id;
    }

    /// <summary>
    /// The music routes and the JSON shapes the app's CoreTypes read (lower snake_case).
    /// </summary>
    public static class Content
    {
        private static readonly Dictionary<string, JObject> NowPlaying = new Dictionary<string, JObject>();

        private static Catalogue Cat => Server.Catalogue;

        /// <summary>Adds the routes.</summary>
        public static void Register()
        {
            Server.Add("GET", "v1/config", Auth.Client, "GetAppConfigApiRequest (signed out)", c => Reply.Json(Config(c)));
            Server.Add("GET", "v1/user/config/app", Auth.User, "GetAppConfigApiRequest (signed in)", c => Reply.Json(Config(c)));
            Server.Add("GET", "v1/user/views/home", Auth.User, "HomeViewApiRequest", Home);
            Server.Add("GET", "v1/user/views/artist", Auth.User, "ArtistViewApiRequest", ArtistView);
            Server.Add("GET", "v1/search", Auth.User, "SearchApiRequest", Search);
            Server.Add("GET", "v1/artists/top", Auth.User, "TopArtistsApiRequest",
                c => Reply.Json(new { artists = Cat.Artists.Take(c.QueryInt("itemsperpage", 20)).Select(a => ArtistJson(c, a)) }));
            Server.Add("GET", "v1/artists/{id}", Auth.User, "ArtistApiRequest", c =>
                Cat.Get(c.Route("id")) is JObject a && a.Value<string>("kind") == "artist" ? Reply.Json(ArtistJson(c, a, true)) : NotFound("artist"));
            Server.Add("GET", "v1/artists/{id}/bio", Auth.None, "(artist biography page, bio.link)", c =>
                Cat.Get(c.Route("id")) is JObject a && a.Value<string>("kind") == "artist"
                    ? Reply.Text($"<html><body><h1>{WebUtility.HtmlEncode(a.Value<string>("name"))}</h1><p>{WebUtility.HtmlEncode(a.Value<string>("description"))}</p></body></html>", "text/html; charset=utf-8")
                    : NotFound("artist"));
            Server.Add("GET", "v1/user/recommendations", Auth.User, "GetRecommendationsApiRequest", Recommendations);
            Server.Add("GET", "v1/content/{service}/{type}/{id}/tracks", Auth.User, "TrackListingApiRequest", TrackListing);
            Server.Add("GET", "v1/content/{service}/{type}/{id}/albums", Auth.User, "AlbumListingApiRequest", AlbumListing);
            Server.Add("GET", "v1/user/services/{service}/playlists", Auth.User, "GetUserPlaylistsApiRequest", UserPlaylists);
            Server.Add("GET", "v1/browse", Auth.User, "GetBrowsableServicesApiRequest", c => Reply.Json(new
            {
                services = ServicesFor(c).Select(s => new
                {
                    service_id = s.Value<string>("id"), service_name = s.Value<string>("name"),
                    can_list_tracks = s.Value<bool>("can_list_tracks"), is_radio_browse = s.Value<bool>("radio_browse")
                })
            }));
            Server.Add("GET", "v1/browse/{service}", Auth.User, "BrowseGroupsApiRequest (root)", Browse);
            Server.Add("GET", "v1/browse/{service}/{group}", Auth.User, "BrowseGroupsApiRequest", Browse);
            Server.Add("GET", "v1/user/mixes", Auth.User, "GetPlayMeCutsApiRequest", Mixes);
            Server.Add("POST", "v1/user/playables", Auth.User, "CreatePlayableApiRequest", CreatePlayable);
            Server.Add("GET", "v1/user/playables/{id}", Auth.User, "GetUserPlayableApiRequest", c =>
                Server.Store.Playables.TryGetValue(c.Route("id") ?? string.Empty, out var p) ? Reply.Json(p) : NotFound("playable"));
            Server.Add("GET", "v1/devices/playables/{id}", Auth.None, "(a playable's tracks, fetched by the speaker)", c =>
                Server.Store.Playables.TryGetValue(c.Route("id") ?? string.Empty, out var p) ? Reply.Json(new JObject
                {
                    ["id"] = p["id"], ["name"] = p["name"], ["type"] = p["parameters"]?["type"],
                    ["tracks"] = new JArray(p["tracks"].Select(t => Cat.Get((string)t)).Where(t => t != null).Select(t => TrackJson(c, t)))
                }) : NotFound("playable"));
            Server.Add("POST", "v1/user/services/{service}/playables", Auth.User, "CreateServicePlayableApiRequest", CreateServicePlayable);
            Server.Add("GET", "v1/user/services/{service}/devices", Auth.User, "GetRemoteDevicesApiRequest", RemoteDevices);
            Server.Add("POST", "v1/user/services/{service}/devices/{device}/play", Auth.User, "RemotePlaybackApiRequest", RemotePlay);
            Server.Add("GET", "v1/user/tasteprofile", Auth.User, "GetTasteProfileApiRequest", TasteProfile);
            Server.Add("POST", "v1/user/tasteprofile/items", Auth.User, "AddTasteProfileItemsApiRequest", AddTaste);
            Server.Add("DELETE", "v1/user/tasteprofile/items/{type}/{id}", Auth.User, "DeleteTasteProfileItemApiRequest", DeleteTasteItem);
            Server.Add("DELETE", "v1/user/tasteprofile/servicecontent/{service}/{id}", Auth.User, "DeleteTasteProfileServiceContentApiRequest", DeleteTasteContent);
            Server.Add("GET", "v1/tasteprofile/categories", Auth.User, "GetCategoriesApiRequest", c => Reply.Json(new
            {
                categories = Cat.Genres.Select(g => new { id = g.Value<string>("id"), name = g.Value<string>("name"), is_popular = g.Value<bool>("popular") })
            }));
            Server.Add("GET", "v1/tasteprofile/categories/{key}/items", Auth.User, "GetCategoryItemsApiRequest", CategoryItems);
            Server.Add("GET", "v1/support", Auth.User, "GetSupportApiRequest", c =>
                Reply.Json(Localised(Cat.Root["support"], c.Language) ?? new JObject()));
            Server.Add("GET", "v1/documents/raldalia/{doc}", Auth.None, "(terms and privacy pages, LoginViewModel/AboutViewModel)", Document);
            Server.Add("GET", "v1/services/{service}/trial", Auth.None, "(upsell link of a service)", c =>
                Reply.Text($"<html><body><h1>{WebUtility.HtmlEncode(Cat.Service(c.Route("service"))?.Value<string>("name") ?? "Service")} trial</h1>" +
                    "<p>Start your free trial in the service's own app.</p></body></html>", "text/html; charset=utf-8"));
            Server.Add("GET", "v1/{service}/{logo}", Auth.None, "(service logos, ServiceIconUrlConverter)", Logo);
            Server.Add("GET", "v1/images/{kind}/{file}", Auth.None, "(catalogue artwork)", c =>
                Reply.Bytes(Png(Path.GetFileNameWithoutExtension(c.Route("file") ?? "x")), "image/png"));
        }

        private static Reply NotFound(string what) => Reply.Error(404, "content_not_found", $"no such {what}");

        // ----- config and services -----

        /// <summary>The caller's territory: the signed-in user's country when listed, else the default.</summary>
        public static (string Code, JObject Data) TerritoryOf(Call c) =>
            Cat.Territory(c.User != null && Cat.KnowsTerritory(c.User.CountryCode) ? c.User.CountryCode : c.Query("territory"));

        /// <summary>The services of the caller's territory.</summary>
        public static List<JObject> ServicesFor(Call c) =>
            TerritoryOf(c).Data["services"].Values<string>().Select(Cat.Service).Where(s => s != null).ToList();

        /// <summary>The services of the territory the user can use now (linked, or needing no sign-in).</summary>
        private static List<JObject> UsableServices(Call c) =>
            ServicesFor(c).Where(s => !s.Value<bool>("can_sign_in") || c.User.Services.Contains(s.Value<string>("id"))).ToList();

        private static JObject Config(Call c)
        {
            var (code, territory) = TerritoryOf(c);
            var providers = territory["login_providers"].Values<string>().ToHashSet();
            return new JObject
            {
                ["territory"] = code,
                ["language"] = c.Language,
                ["services"] = new JArray(ServicesFor(c).Select(s => new JObject
                {
                    ["id"] = s["id"], ["name"] = s["name"], ["can_play_dynamic"] = s["can_play_dynamic"], ["can_sign_in"] = s["can_sign_in"],
                    ["upsell"] = s["upsell"] is JObject u ? new JObject
                    {
                        ["link_uri"] = Absolute(c, u.Value<string>("link_uri")),
                        ["image_uri"] = Absolute(c, u.Value<string>("image_uri")),
                        ["text"] = Localised(u["text"], c.Language)
                    } : null
                })),
                ["third_party_services"] = territory["third_party"],
                ["login_providers"] = new JArray(Cat.LoginProviders.Where(p => providers.Contains(p.Value<string>("id")))),
                ["mobile_login_territory"] = territory["mobile_login"]
            };
        }

        /// <summary>ServiceAccount JSON for the user.</summary>
        public static JObject ServiceAccountJson(Call c, JObject s) => new JObject
        {
            ["id"] = s["id"], ["name"] = s["name"], ["icon"] = $"{c.BaseUrl}/v1/{s["id"]}/logo.png",
            ["signed_in"] = c.User.Services.Contains(s.Value<string>("id")), ["can_sign_in"] = s["can_sign_in"],
            ["account_disabled"] = false, ["can_list_tracks"] = s["can_list_tracks"], ["playback_uses_launcher"] = s["playback_uses_launcher"],
            ["remote_playback_supported"] = s["remote_playback_supported"], ["launcher"] = s["launcher"],
            ["can_play_dynamic"] = s["can_play_dynamic"], ["protocols"] = s["protocols"]
        };

        private static string Absolute(Call c, string uri) =>
            uri == null || uri.Contains("://") ? uri : $"{c.BaseUrl}/{uri.TrimStart('/')}";

        /// <summary>The entry for the language (else English, else the first).</summary>
        private static JToken Localised(JToken byLanguage, string language) =>
            byLanguage is JObject o ? o[language] ?? o["en"] ?? o.Properties().FirstOrDefault()?.Value : byLanguage;

        /// <summary>Null (after writing the reply) when the user may not use the service.</summary>
        private static Reply CheckService(Call c, string serviceId, bool needLink, out JObject service)
        {
            var wanted = Cat.Service(serviceId)?.Value<string>("id");
            service = ServicesFor(c).FirstOrDefault(s => s.Value<string>("id") == wanted);
            if (service == null)
            {
                return Reply.Error(404, "unknown_service", $"{serviceId} is not offered in this territory");
            }
            return needLink && service.Value<bool>("can_sign_in") && !c.User.Services.Contains(service.Value<string>("id"))
                ? Reply.Error(403, "service_not_linked", $"sign in to {service.Value<string>("name")} first")
                : null;
        }

        // ----- JSON shapes -----

        private static JObject Thumbs(Call c, string kind, string id) => new JObject
        {
            ["image_160"] = $"{c.BaseUrl}/v1/images/{kind}/{id}.png",
            ["image_640"] = $"{c.BaseUrl}/v1/images/{kind}/{id}.png?size=640"
        };

        /// <summary>Artist JSON; with <paramref name="similar"/>, also the related artists.</summary>
        public static JObject ArtistJson(Call c, JObject a, bool similar = false) => new JObject
        {
            ["id"] = a["id"], ["name"] = a["name"], ["type"] = "artist", ["image_url"] = Thumbs(c, "artists", a.Value<string>("id")),
            ["description"] = a["description"],
            ["bio"] = new JObject { ["text"] = a["description"], ["link"] = $"{c.BaseUrl}/v1/artists/{a["id"]}/bio" },
            ["genres"] = new JArray(Cat.GenresOf(a.Value<string>("id")).Select(g => new JObject { ["id"] = g, ["name"] = Cat.GenreName(g) })),
            ["similar_artists"] = similar ? new JArray(a["related"]?.Values<string>().Select(Cat.Get).Where(r => r != null).Select(r => ArtistJson(c, r))) : null
        };

        private static JObject ArtistRef(string artistId, string service) => new JObject
        {
            ["id"] = artistId, ["name"] = Cat.Get(artistId)?["name"], ["service"] = service, ["type"] = "artist"
        };

        /// <summary>Track JSON.</summary>
        public static JObject TrackJson(Call c, JObject t)
        {
            var album = Cat.Get(t.Value<string>("album"));
            return new JObject
            {
                ["id"] = t["id"], ["name"] = t["name"], ["service"] = t["service"], ["type"] = "song",
                ["artist_name"] = Cat.Get(t.Value<string>("artist"))?["name"], ["album_name"] = album?["name"],
                ["artists"] = new JArray(ArtistRef(t.Value<string>("artist"), t.Value<string>("service"))),
                ["available"] = t["available"], ["codec"] = "mp3", ["duration"] = t["duration"],
                ["controls"] = new JObject { ["can_skip_next"] = true, ["can_skip_prev"] = true },
                ["image_url"] = Thumbs(c, "albums", t.Value<string>("album"))
            };
        }

        /// <summary>Album or playlist JSON (the app's Playlist).</summary>
        public static JObject ListingJson(Call c, JObject p)
        {
            var isAlbum = p.Value<string>("kind") == "album";
            var artist = Cat.Get(p.Value<string>("artist"));
            return new JObject
            {
                ["id"] = p["id"], ["name"] = p["name"], ["service"] = p["service"], ["type"] = isAlbum ? "album" : "playlist",
                ["artist_name"] = artist?["name"], ["track_count"] = Cat.TracksOf(p).Count,
                ["release_date"] = p["release_date"], ["creator"] = new JObject { ["name"] = isAlbum ? artist?["name"] : p["creator"] },
                ["image_url"] = Thumbs(c, isAlbum ? "albums" : "playlists", p.Value<string>("id"))
            };
        }

        /// <summary>Radio station or group JSON (the app's RadioStationGroup).</summary>
        public static JObject RadioJson(Call c, JObject r) => new JObject
        {
            ["id"] = r["id"], ["name"] = r["name"], ["service"] = r["service"],
            ["type"] = "radio", ["is_station"] = r.Value<bool>("station"),
            ["description"] = r["description"] ?? $"{r["children"]?.Count() ?? 0} entries",
            ["controls"] = new JObject { ["can_skip_next"] = false, ["can_skip_prev"] = false },
            ["image_url"] = Thumbs(c, "radio", r.Value<string>("id"))
        };

        /// <summary>JSON of any catalogue item by kind.</summary>
        public static JObject ItemJson(Call c, JObject item) => item.Value<string>("kind") switch
        {
            "artist" => ArtistJson(c, item),
            "track" => TrackJson(c, item),
            "radio" => RadioJson(c, item),
            _ => ListingJson(c, item)
        };

        // ----- views -----

        private static Reply Home(Call c)
        {
            var user = c.User;
            var taste = Server.Store.TasteOf(user, null);
            var liked = LikedArtistIds(taste);
            var results = new JArray();
            var mixes = MixesOf(c, user, user.Id, taste);
            results.Add(mixes.Count > 0 ? new JObject { ["type"] = "tastes", ["items"] = new JArray(mixes) } : new JObject { ["type"] = "tastes" });
            var artists = liked.Select(Cat.Get).Where(a => a != null).ToList();
            if (artists.Count > 0)
            {
                results.Add(new JObject { ["type"] = "artists", ["items"] = new JArray(artists.Select(a => ArtistJson(c, a))) });
            }
            var services = ServicesFor(c);
            if (services.Any(s => s.Value<bool>("radio_browse")))
            {
                results.Add(new JObject { ["type"] = "radio", ["items"] = new JArray(RecommendedStations(c, taste, null).Take(6)) });
            }
            foreach (var service in services.Where(s => s.Value<bool>("can_list_tracks")))
            {
                var id = service.Value<string>("id");
                if (!service.Value<bool>("can_sign_in") || user.Services.Contains(id))
                {
                    results.Add(new JObject
                    {
                        ["type"] = "playlists", ["name"] = service["name"], ["service"] = id,
                        ["items"] = new JArray(Cat.Playlists.Where(p => p.Value<string>("service") == id).Select(p => ListingJson(c, p)))
                    });
                }
            }
            return Reply.Json(new JObject { ["results"] = results });
        }

        private static Reply ArtistView(Call c)
        {
            var artist = Cat.Get(c.Query("id"));
            if (artist?.Value<string>("kind") != "artist")
            {
                return NotFound("artist");
            }
            var id = artist.Value<string>("id");
            var per = c.QueryInt("itemsperpage", 10);
            var offered = ServicesFor(c).Select(s => s.Value<string>("id")).ToHashSet();
            var tracks = Cat.TracksBy(id).Where(t => offered.Contains(t.Value<string>("service"))).ToList();
            var albums = Cat.Albums.Where(a => a.Value<string>("artist") == id && offered.Contains(a.Value<string>("service"))).ToList();
            var playlists = Cat.Playlists.Where(p => offered.Contains(p.Value<string>("service")) && Cat.TracksOf(p).Any(t => t.Value<string>("artist") == id)).ToList();
            var artistJson = ArtistJson(c, artist, true);
            artistJson["type"] = "artist";
            var results = new JArray { artistJson };
            var service = tracks.FirstOrDefault()?.Value<string>("service");
            results.Add(new JObject { ["type"] = "songlist", ["service"] = service, ["total"] = tracks.Count, ["items"] = new JArray(tracks.Take(per).Select(t => TrackJson(c, t))) });
            results.Add(new JObject { ["type"] = "albumlist", ["service"] = service, ["total"] = albums.Count, ["items"] = new JArray(albums.Take(per).Select(a => ListingJson(c, a))) });
            if (playlists.Count > 0)
            {
                results.Add(new JObject { ["type"] = "playlistlist", ["service"] = service, ["items"] = new JArray(playlists.Take(per).Select(p => ListingJson(c, p))) });
            }
            var related = artist["related"]?.Values<string>().Select(Cat.Get).Where(a => a != null).ToList() ?? new List<JObject>();
            if (related.Count > 0)
            {
                results.Add(new JObject { ["type"] = "relatedartists", ["items"] = new JArray(related.Select(a => ArtistJson(c, a))) });
            }
            return Reply.Json(new JObject { ["results"] = results });
        }

        // ----- search and listings -----

        private static bool Matches(string text, string q) => text != null && text.Contains(q, StringComparison.OrdinalIgnoreCase);

        private static Reply Search(Call c)
        {
            var q = c.Query("q")?.Trim();
            if (string.IsNullOrEmpty(q))
            {
                return Reply.Error(400, "invalid_request", "q is needed");
            }
            var type = c.Query("type")?.ToLowerInvariant();
            var serviceId = c.Query("service")?.ToLowerInvariant();
            var start = Math.Max(0, c.QueryInt("start", 0));
            var per = Math.Clamp(c.QueryInt("itemsperpage", 20), 1, 100);
            serviceId = serviceId == "all" ? null : Cat.Service(serviceId)?.Value<string>("id") ?? serviceId;
            var offered = (serviceId == null ? UsableServices(c) : ServicesFor(c)).Select(s => s.Value<string>("id"))
                .Where(s => serviceId == null || s == serviceId).ToHashSet();
            bool Offered(JObject x) => offered.Contains(x.Value<string>("service"));
            string ArtistName(JObject x) => Cat.Get(x.Value<string>("artist"))?.Value<string>("name");

            var groups = new (string ResultType, string[] Types, IEnumerable<JObject> Hits)[]
            {
                ("Artist", new[] { "artist" }, Cat.Artists.Where(a => Matches(a.Value<string>("name"), q)
                    && (serviceId == null || Cat.Albums.Any(al => al.Value<string>("artist") == a.Value<string>("id") && Offered(al))))),
                ("Album", new[] { "album" }, Cat.Albums.Where(a => Offered(a) && (Matches(a.Value<string>("name"), q) || Matches(ArtistName(a), q)))),
                ("Song", new[] { "song", "track" }, Cat.Tracks.Where(t => Offered(t) && (Matches(t.Value<string>("name"), q) || Matches(ArtistName(t), q)))),
                ("Playlist", new[] { "playlist" }, Cat.Playlists.Where(p => Offered(p) && Matches(p.Value<string>("name"), q))),
                ("InternetRadio", new[] { "internetradio", "radio", "radiostation" }, Cat.Radio.Where(r => r.Value<bool>("station") && Offered(r)
                    && (Matches(r.Value<string>("name"), q) || Matches(r.Value<string>("description"), q) || r["genres"].Values<string>().Any(g => Matches(Cat.GenreName(g), q)))))
            };
            var results = new JArray();
            foreach (var (resultType, types, hits) in groups)
            {
                if (type != null && !types.Contains(type))
                {
                    continue;
                }
                var list = hits.ToList();
                if (list.Count > 0 || type != null)
                {
                    results.Add(new JObject
                    {
                        ["result_type"] = resultType, ["total"] = list.Count,
                        ["items"] = new JArray(list.Skip(start).Take(per).Select(x => SearchResultJson(c, x, resultType)))
                    });
                }
            }
            return Reply.Json(new JObject { ["results"] = results });
        }

        private static JObject SearchResultJson(Call c, JObject x, string resultType)
        {
            var item = ItemJson(c, x);
            return new JObject
            {
                ["id"] = item["id"], ["name"] = item["name"], ["service"] = item["service"], ["type"] = item["type"],
                ["ref"] = resultType == "Artist" ? null : item["id"],
                ["artist_name"] = item["artist_name"], ["description"] = item["description"] ?? item["album_name"],
                ["track_count"] = item["track_count"], ["images"] = item["image_url"], ["result_type"] = resultType
            };
        }

        private static JArray Page(Call c, IEnumerable<JObject> items, Func<JObject, JObject> toJson) =>
            new JArray(items.Skip(Math.Max(0, c.QueryInt("start", 0))).Take(Math.Max(1, c.QueryInt("itemsperpage", int.MaxValue))).Select(toJson));

        private static Reply TrackListing(Call c)
        {
            var refusal = c.Route("service") == "all" ? null : CheckService(c, c.Route("service"), false, out _);
            var item = Cat.Get(c.Route("id"));
            if (refusal != null || item == null)
            {
                return refusal ?? NotFound(c.Route("type"));
            }
            var tracks = item.Value<string>("kind") == "artist" ? Cat.TracksBy(item.Value<string>("id"))
                : item["track_ids"] != null || item.Value<string>("kind") == "playlist" ? Cat.TracksOf(item) : null;
            return tracks == null ? Reply.Error(400, "invalid_request", "this content has no tracks")
                : Reply.Json(new { total_track_count = tracks.Count, tracks = Page(c, tracks, t => TrackJson(c, t)) });
        }

        private static Reply AlbumListing(Call c)
        {
            JObject service = null;
            var refusal = c.Route("service") == "all" ? null : CheckService(c, c.Route("service"), false, out service);
            if (refusal != null || Cat.Get(c.Route("id"))?.Value<string>("kind") != "artist")
            {
                return refusal ?? NotFound("artist");
            }
            var services = service != null ? new List<JObject> { service } : UsableServices(c);
            var albums = Cat.Albums.Where(a => a.Value<string>("artist") == c.Route("id") && services.Any(s => s["id"].Equals(a["service"]))).ToList();
            return Reply.Json(new { total_playlist_count = albums.Count, playlists = Page(c, albums, a => ListingJson(c, a)) });
        }

        private static Reply UserPlaylists(Call c)
        {
            JObject service = null;
            var refusal = c.Route("service") == "all" ? null : CheckService(c, c.Route("service"), true, out service);
            if (refusal != null)
            {
                return refusal;
            }
            var services = service != null ? new List<JObject> { service } : UsableServices(c);
            var playlists = Cat.Playlists.Where(p => services.Any(s => s["id"].Equals(p["service"]))).ToList();
            return Reply.Json(new { total_playlist_count = playlists.Count, playlists = Page(c, playlists, p => ListingJson(c, p)) });
        }

        private static Reply Browse(Call c)
        {
            var refusal = CheckService(c, c.Route("service"), false, out var service);
            if (refusal != null)
            {
                return refusal;
            }
            var id = service.Value<string>("id");
            var groupId = c.Route("group");
            IEnumerable<JObject> items;
            if (groupId == null)
            {
                items = Cat.Radio.Where(r => r.Value<string>("service") == id && !r.Value<bool>("station") && r["parent"] == null);
            }
            else
            {
                var group = Cat.Get(groupId);
                if (group?.Value<string>("kind") != "radio" || group.Value<string>("service") != id || group["children"] == null)
                {
                    return NotFound("radio group");
                }
                items = Cat.TracksOf(new JObject { ["tracks"] = group["children"] });
            }
            return Reply.Json(new { groups = items.Select(r => RadioJson(c, r)) });
        }

        private static IEnumerable<JObject> RecommendedStations(Call c, TasteRecord taste, string serviceId)
        {
            var genres = AffinityGenres(taste).Select(g => g.Id).ToList();
            var offered = ServicesFor(c).Select(s => s.Value<string>("id")).ToHashSet();
            return Cat.Radio.Where(r => r.Value<bool>("station") && offered.Contains(r.Value<string>("service"))
                    && (serviceId == null || r.Value<string>("service") == serviceId))
                .OrderBy(r => r["genres"].Values<string>().Select(g => genres.IndexOf(g)).Where(i => i >= 0).DefaultIfEmpty(int.MaxValue).Min())
                .Select(r => RadioJson(c, r));
        }

        private static Reply Recommendations(Call c)
        {
            var type = c.Query("type")?.ToLowerInvariant() ?? "stations";
            var serviceId = c.Query("service");
            var taste = Server.Store.TasteOf(c.User, null);
            IEnumerable<JObject> content;
            if (type == "stations" || type == "radio" || type == "radiostation")
            {
                content = RecommendedStations(c, taste, serviceId).Take(10);
            }
            else
            {
                var liked = LikedArtistIds(taste);
                var related = liked.SelectMany(a => Cat.Get(a)?["related"]?.Values<string>() ?? Enumerable.Empty<string>()).Except(liked);
                content = related.Concat(Cat.Artists.Select(a => a.Value<string>("id")).Except(liked)).Distinct().Take(10)
                    .Select(Cat.Get).Select(a => ArtistJson(c, a));
            }
            return Reply.Json(new { content });
        }

        // ----- taste profile and Play Me -----

        private static Reply Profile(Call c, out string key, out TasteRecord taste)
        {
            var id = c.Query("profile");
            var wanted = string.IsNullOrEmpty(id) || id == c.User.Id ? c.User.Id : id;
            key = wanted;
            taste = null;
            if (wanted != c.User.Id && c.User.Profiles.All(p => p.Id != wanted))
            {
                return Reply.Error(404, "unknown_profile", "no such profile on this account");
            }
            taste = Server.Store.TasteOf(c.User, key);
            return null;
        }

        private static List<string> LikedArtistIds(TasteRecord taste) => taste.Artists.Select(a => a.Value<string>("id")).ToList();

        private static List<(string Id, int Count)> AffinityGenres(TasteRecord taste) =>
            LikedArtistIds(taste).SelectMany(Cat.GenresOf).GroupBy(g => g).Select(g => (g.Key, g.Count()))
                .OrderByDescending(g => g.Item2).ThenBy(g => g.Key).ToList();

        private static Reply TasteProfile(Call c)
        {
            var refusal = Profile(c, out _, out var taste);
            if (refusal != null)
            {
                return refusal;
            }
            JObject Enrich(JObject item)
            {
                var known = Cat.Get(item.Value<string>("id"));
                return known != null ? ItemJson(c, known) : item;
            }
            string KindOf(JObject item) => Cat.Get(item.Value<string>("id"))?.Value<string>("kind") switch
            {
                "album" => "album", "playlist" => "playlist", "track" => "track", "radio" => "radio",
                _ => item.Value<string>("type")?.ToLowerInvariant() switch
                {
                    "album" => "album", "track" => "track", "song" => "track",
                    "radio" or "station" or "internetradio" or "radiostationgroup" or "radiogroup" => "radio",
                    _ => "playlist"
                }
            };
            JArray Of(string kind) => new JArray(taste.Content.Where(x => KindOf(x) == kind).Select(Enrich));
            return Reply.Json(new JObject
            {
                ["affinity_genres"] = new JArray(AffinityGenres(taste).Select(g => new JObject { ["name"] = Cat.GenreName(g.Id), ["liked_artists"] = g.Count })),
                ["liked_artists"] = new JArray(taste.Artists.Select(Enrich)),
                ["liked_albums"] = Of("album"),
                ["liked_playlists"] = Of("playlist"),
                ["liked_tracks"] = Of("track"),
                ["liked_radio"] = Of("radio"),
                ["disliked_tracks"] = new JArray(taste.Dislikes.Select(d => Cat.Get(d.Split('/').Last()) is JObject t ? TrackJson(c, t)
                    : new JObject { ["id"] = d.Split('/').Last(), ["service"] = d.Split('/')[0], ["type"] = "track" })),
                ["retrieved_at"] = DateTimeOffset.UtcNow
            });
        }

        private static Reply AddTaste(Call c)
        {
            var refusal = Profile(c, out _, out var taste);
            if (refusal != null)
            {
                return refusal;
            }
            IEnumerable<JObject> Items(string key) => (c.Body[key] as JArray ?? new JArray()).OfType<JObject>()
                .Where(i => !string.IsNullOrEmpty(i.Value<string>("id")))
                .Select(i => new JObject { ["id"] = i["id"], ["type"] = i["type"], ["service"] = i["service"], ["name"] = i["name"] });
            var added = 0;
            foreach (var artist in Items("liked_artists"))
            {
                artist["type"] = "artist";
                taste.Artists.RemoveAll(a => a.Value<string>("id") == artist.Value<string>("id"));
                taste.Artists.Insert(0, artist);
                added++;
            }
            foreach (var item in Items("liked_service_content"))
            {
                if (item.Value<string>("type") == "artist")
                {
                    taste.Artists.RemoveAll(a => a.Value<string>("id") == item.Value<string>("id"));
                    taste.Artists.Insert(0, item);
                }
                else
                {
                    taste.Content.RemoveAll(x => Same(x, item));
                    taste.Content.Insert(0, item);
                }
                taste.Dislikes.Remove($"{item["service"]}/{item["id"]}");
                added++;
            }
            foreach (var item in Items("disliked_service_content"))
            {
                taste.Content.RemoveAll(x => Same(x, item));
                var key = $"{item["service"]}/{item["id"]}";
                if (!taste.Dislikes.Contains(key))
                {
                    taste.Dislikes.Add(key);
                }
                added++;
            }
            if (added == 0)
            {
                return Reply.Error(400, "invalid_request", "nothing to add");
            }
            Server.Store.Save();
            return Reply.Json(new { added });
        }

        private static bool Same(JObject a, JObject b) =>
            a.Value<string>("id") == b.Value<string>("id")
            && (a.Value<string>("service") == null || b.Value<string>("service") == null || a.Value<string>("service") == b.Value<string>("service"));

        private static Reply DeleteTasteItem(Call c)
        {
            var refusal = Profile(c, out _, out var taste);
            if (refusal != null)
            {
                return refusal;
            }
            var id = c.Route("id");
            var removed = c.Route("type") == "artist"
                ? taste.Artists.RemoveAll(a => a.Value<string>("id") == id)
                : taste.Content.RemoveAll(x => x.Value<string>("id") == id);
            Server.Store.Save();
            return Reply.Json(new { removed });
        }

        private static Reply DeleteTasteContent(Call c)
        {
            var refusal = Profile(c, out _, out var taste);
            if (refusal != null)
            {
                return refusal;
            }
            var target = new JObject { ["id"] = c.Route("id"), ["service"] = c.Route("service") };
            var removed = taste.Content.RemoveAll(x => Same(x, target)) + taste.Dislikes.RemoveAll(d => d == $"{c.Route("service")}/{c.Route("id")}");
            if (c.Query("type") == "artist")
            {
                removed += taste.Artists.RemoveAll(a => a.Value<string>("id") == c.Route("id"));
            }
            Server.Store.Save();
            return Reply.Json(new { removed });
        }

        private static Reply CategoryItems(Call c)
        {
            var refusal = Profile(c, out _, out var taste);
            if (refusal != null)
            {
                return refusal;
            }
            var genres = (c.Route("key") ?? string.Empty).Split(new[] { '+', ' ', ',' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(Uri.UnescapeDataString).ToHashSet();
            var liked = LikedArtistIds(taste);
            var per = Math.Clamp(c.QueryInt("itemsperpage", 60), 1, 200);
            var items = genres.SelectMany(g => Cat.Artists.Where(a => Cat.GenresOf(a.Value<string>("id")).Contains(g) && !liked.Contains(a.Value<string>("id"))).Take(per))
                .Distinct()
                .Select(a => new JObject
                {
                    ["id"] = a["id"], ["type"] = "artist", ["name"] = a["name"], ["image_url"] = Thumbs(c, "artists", a.Value<string>("id"))
                });
            return Reply.Json(new { items });
        }

        /// <summary>
        /// Play Me mixes of a profile (none until it likes an artist): the default, discovery and
        /// favourites modes, plus a default mix for each of its three strongest genres.
        /// Ids: <c>mix~profile~mode~genre</c>.
        /// </summary>
        private static List<JObject> MixesOf(Call c, UserRecord user, string profileKey, TasteRecord taste)
        {
            var mixes = new List<JObject>();
            if (taste.Artists.Count == 0)
            {
                return mixes;
            }
            var variants = new List<(string Mode, string Genre)> { ("default", null), ("discovery", null), ("favourites", null) };
            variants.AddRange(AffinityGenres(taste).Take(3).Select(g => ("default", g.Id)));
            var art = Thumbs(c, "artists", LikedArtistIds(taste)[0]);
            foreach (var (mode, genre) in variants)
            {
                var label = mode == "default" ? string.Empty : mode == "discovery" ? ": Discovery" : ": Favourites";
                mixes.Add(new JObject
                {
                    ["id"] = $"mix~{profileKey}~{mode}~{genre}",
                    ["name"] = genre == null ? "Play Me" + label : "Play Me: " + Cat.GenreName(genre),
                    ["type"] = "mymix", ["mode"] = mode,
                    ["genres"] = genre == null ? new JArray() : new JArray(new JObject { ["id"] = genre, ["name"] = Cat.GenreName(genre) }),
                    ["image_set"] = new JArray(art), ["image_url"] = art
                });
            }
            return mixes;
        }

        private static Reply Mixes(Call c)
        {
            var refusal = Profile(c, out var key, out var taste);
            return refusal ?? Reply.Json(new { mixes = MixesOf(c, c.User, key, taste) });
        }

        /// <summary>Tracks a mix plays: the liked artists (favourites), artists sharing their genres (discovery), or both.</summary>
        private static List<JObject> MixTracks(TasteRecord taste, string mode, string genre)
        {
            var liked = LikedArtistIds(taste);
            var genres = genre != null ? new HashSet<string> { genre } : liked.SelectMany(Cat.GenresOf).ToHashSet();
            bool InGenre(string artist) => Cat.GenresOf(artist).Any(genres.Contains);
            var favourites = liked.Where(InGenre).SelectMany(Cat.TracksBy);
            var discovery = Cat.Artists.Select(a => a.Value<string>("id")).Where(a => !liked.Contains(a) && InGenre(a)).SelectMany(Cat.TracksBy);
            var tracks = mode == "favourites" ? favourites : mode == "discovery" ? discovery : favourites.Concat(discovery);
            return tracks.Where(t => t.Value<bool>("available")).ToList();
        }

        // ----- playables and remote playback -----

        private static Reply CreatePlayable(Call c)
        {
            var content = c.Body["content"] as JObject;
            var id = content?.Value<string>("id");
            if (id == null)
            {
                return Reply.Error(400, "invalid_request", "content with an id is needed");
            }
            var user = c.User;
            var kind = c.Str("kind") ?? content.Value<string>("type");
            string type, name, service = c.Str("service") ?? content.Value<string>("service"), mode = null;
            var genres = new JArray();
            List<JObject> tracks;
            JObject art;
            var profileId = c.Str("profile") ?? c.Str("user_profile_id");
            var profile = user.Profiles.FirstOrDefault(p => p.Id == profileId);
            if (id.StartsWith("mix~"))
            {
                var parts = id.Split('~');
                var taste = Server.Store.TasteOf(user, parts[1] == user.Id ? null : parts[1]);
                profile = user.Profiles.FirstOrDefault(p => p.Id == parts[1]) ?? profile;
                mode = parts.Length > 2 ? parts[2] : "default";
                var genre = parts.Length > 3 && parts[3].Length > 0 ? parts[3] : null;
                if (genre != null)
                {
                    genres.Add(new JObject { ["id"] = genre, ["name"] = Cat.GenreName(genre) });
                }
                tracks = MixTracks(taste, mode, genre);
                type = "taste";
                name = content.Value<string>("name") ?? "Play Me";
                service ??= ServicesFor(c).FirstOrDefault(s => s.Value<bool>("can_play_dynamic"))?.Value<string>("id");
                art = Thumbs(c, "artists", LikedArtistIds(taste).FirstOrDefault() ?? "mix");
            }
            else
            {
                var item = Cat.Get(id);
                if (item == null || (item.Value<string>("kind") == "radio" && !item.Value<bool>("station")))
                {
                    return Reply.Error(404, "content_not_found", $"nothing playable with id {id}");
                }
                var itemKind = item.Value<string>("kind");
                type = itemKind == "radio" ? "internetradio" : itemKind;
                name = item.Value<string>("name");
                service = item.Value<string>("service") ?? service ?? ServicesFor(c).FirstOrDefault(s => s.Value<bool>("can_play_dynamic"))?.Value<string>("id");
                tracks = itemKind == "artist" ? Cat.TracksBy(id) : itemKind == "track" ? new List<JObject> { item }
                    : itemKind == "radio" ? new List<JObject>() : Cat.TracksOf(item);
                tracks = tracks.Where(t => t.Value<bool>("available")).ToList();
                art = ItemJson(c, item)["image_url"] as JObject;
                foreach (var g in itemKind == "artist" ? Cat.GenresOf(id) : item["genres"]?.Values<string>() ?? Enumerable.Empty<string>())
                {
                    genres.Add(new JObject { ["id"] = g, ["name"] = Cat.GenreName(g) });
                }
            }
            if (type != "internetradio" && tracks.Count == 0)
            {
                return Reply.Error(409, "playable_tracks_missing", $"no track of {name} can be played");
            }
            var refusal = service == null ? null : CheckService(c, service, true, out _);
            if (refusal != null)
            {
                return refusal;
            }
            var playable = new JObject
            {
                ["id"] = Store.NewId("pb", 6), ["name"] = name, ["user_id"] = user.Id,
                ["first_name"] = profile?.FirstName ?? user.FirstName, ["last_name"] = profile != null ? profile.LastName : user.LastName,
                ["image_set"] = new JArray(art), ["image_uris"] = art,
                ["parameters"] = new JObject
                {
                    ["type"] = type, ["service"] = service, ["mode"] = mode, ["filters"] = new JObject { ["genres"] = genres },
                    ["content_id"] = id
                },
                ["tracks"] = new JArray(tracks.Select(t => t["id"])),
                ["device_id"] = c.Str("device_id"),
                ["created"] = DateTimeOffset.UtcNow
            };
            Server.Store.Playables[playable.Value<string>("id")] = playable;
            Server.Store.Save();
            return Reply.Json(playable, 201);
        }

        private static Reply CreateServicePlayable(Call c)
        {
            var refusal = CheckService(c, c.Route("service"), true, out var service);
            var content = c.Body["content"] as JObject;
            if (refusal != null || content?.Value<string>("id") == null)
            {
                return refusal ?? Reply.Error(400, "invalid_request", "content with an id is needed");
            }
            var id = content.Value<string>("id");
            var kind = c.Str("kind") ?? content.Value<string>("type") ?? "content";
            if (!id.StartsWith("mix~") && Cat.Get(id) == null)
            {
                return Reply.Error(404, "content_not_found", $"nothing playable with id {id}");
            }
            return Reply.Json(new { @ref = $"{service.Value<string>("id")}://play/{kind}/{Uri.EscapeDataString(id)}" }, 201);
        }

        private static Reply RemoteDevices(Call c)
        {
            var refusal = CheckService(c, c.Route("service"), true, out var service);
            if (refusal != null)
            {
                return refusal;
            }
            var speakersOnly = string.Equals(c.Query("speakersonly"), "true", StringComparison.OrdinalIgnoreCase);
            var devices = (Cat.Root["remote_devices"]?[service.Value<string>("id")] as JArray ?? new JArray()).OfType<JObject>()
                .Where(d => !speakersOnly || d.Value<bool>("speaker"))
                .Select(d => new JObject
                {
                    ["id"] = d["id"], ["name"] = d["name"], ["is_speaker"] = d["speaker"],
                    ["now_playing"] = NowPlaying.TryGetValue($"{c.User.Id}/{d["id"]}", out var playing) ? playing : null
                });
            return Reply.Json(new { devices });
        }

        private static Reply RemotePlay(Call c)
        {
            var refusal = CheckService(c, c.Route("service"), true, out var service);
            if (refusal != null)
            {
                return refusal;
            }
            var device = (Cat.Root["remote_devices"]?[service.Value<string>("id")] as JArray ?? new JArray()).OfType<JObject>()
                .FirstOrDefault(d => d.Value<string>("id") == c.Route("device"));
            var reference = c.Str("content_id") ?? string.Empty;
            var contentId = Uri.UnescapeDataString(reference.Split('/', ':').Last());
            var item = Cat.Get(contentId);
            if (device == null)
            {
                return Reply.Error(404, "unknown_device", "no such remote device");
            }
            List<JObject> tracks;
            if (contentId.StartsWith("mix~"))
            {
                var parts = contentId.Split('~');
                tracks = MixTracks(Server.Store.TasteOf(c.User, parts[1] == c.User.Id ? null : parts[1]), parts.ElementAtOrDefault(2) ?? "default",
                    string.IsNullOrEmpty(parts.ElementAtOrDefault(3)) ? null : parts[3]);
                item = new JObject { ["name"] = "Play Me" };
            }
            else if (item == null || item.Value<string>("kind") == "radio" || item.Value<string>("service") is string s && s != service.Value<string>("id"))
            {
                return Reply.Error(404, "content_not_found", $"{service.Value<string>("name")} has nothing with id {contentId}");
            }
            else
            {
                tracks = item.Value<string>("kind") == "artist" ? Cat.TracksBy(contentId) : item.Value<string>("kind") == "track" ? new List<JObject> { item } : Cat.TracksOf(item);
            }
            tracks = tracks.Where(t => t.Value<bool>("available")).ToList();
            var start = c.Body["start_index"]?.Type == JTokenType.Integer ? Math.Clamp((int)c.Body["start_index"], 0, Math.Max(0, tracks.Count - 1)) : 0;
            var playing = new JObject
            {
                ["content_id"] = contentId, ["name"] = item["name"], ["start_index"] = start,
                ["track"] = tracks.Count > start ? tracks[start]["name"] : null, ["since"] = DateTimeOffset.UtcNow
            };
            NowPlaying[$"{c.User.Id}/{device["id"]}"] = playing;
            Server.Log($"remote device {device["name"]} ({service["id"]}) of {c.User.Id} now plays {item["name"]} from track {start}: {playing["track"]}");
            return Reply.Json(new { ok = true, now_playing = playing });
        }

        // ----- documents and images -----

        private static Reply Document(Call c)
        {
            var doc = Cat.Root["documents"]?[c.Route("doc") ?? string.Empty];
            if (doc == null)
            {
                return Reply.Text("<html><body><p>No such document.</p></body></html>", "text/html; charset=utf-8", 404);
            }
            var title = c.Route("doc") == "terms" ? "Terms of use" : "Privacy";
            return Reply.Text($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"/><title>{title}</title></head><body>{Localised(doc, c.Language)}</body></html>",
                "text/html; charset=utf-8");
        }

        private static Reply Logo(Call c)
        {
            var id = c.Route("service");
            var logo = c.Route("logo");
            var known = Cat.Service(id) != null || Cat.LoginProviders.Any(p => p.Value<string>("id") == id);
            return known && (logo == "logo.png" || logo == "playerlogo.png" || logo == "loginlogo.png")
                ? Reply.Bytes(Png(id + "/" + logo), "image/png")
                : Reply.Error(404, "not_found", "no such route");
        }

        /// <summary>A 16×16 PNG of one colour picked from the name (artwork placeholder).</summary>
        public static byte[] Png(string name)
        {
            var hash = (uint)name.Aggregate(17, (h, ch) => h * 31 + ch);
            byte r = (byte)(hash >> 16), g = (byte)(hash >> 8), b = (byte)hash;
            const int size = 16;
            var raw = new byte[size * (1 + size * 3)];
            for (var y = 0; y < size; y++)
            {
                for (var x = 0; x < size; x++)
                {
                    var at = y * (1 + size * 3) + 1 + x * 3;
                    raw[at] = r;
                    raw[at + 1] = g;
                    raw[at + 2] = b;
                }
            }
            using var idat = new MemoryStream();
            using (var z = new ZLibStream(idat, CompressionLevel.Optimal, true))
            {
                z.Write(raw);
            }
            using var png = new MemoryStream();
            png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
            Chunk(png, "IHDR", new byte[] { 0, 0, 0, size, 0, 0, 0, size, 8, 2, 0, 0, 0 });
            Chunk(png, "IDAT", idat.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Chunk(Stream s, string type, byte[] data)
        {
            void Int(uint v) => s.Write(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
            var body = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            Int((uint)data.Length);
            s.Write(body);
            var crc = 0xFFFFFFFFu;
            foreach (var octet in body)
            {
                crc ^= octet;
                for (var k = 0; k < 8; k++)
                {
                    crc = (crc >> 1) ^ (0xEDB88320u & (uint)-(int)(crc & 1));
                }
            }
            Int(crc ^ 0xFFFFFFFFu);
        }
    }
}
