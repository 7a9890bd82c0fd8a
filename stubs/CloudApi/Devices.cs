// Stand-in for the maker's cloud API server (cannot be had here): speakers — ownership and
// registration per user, the IP map, the firmware check and the firmware files the speakers download —
// and the analytics events and log uploads, appended to files under the data folder.
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Raldalia.Stubs.CloudApi
{
    /// <summary>
    /// The speaker and telemetry routes.
    /// </summary>
    public static class Devices
    {
        private static Store S => Server.Store;

        /// <summary>Adds the routes.</summary>
        public static void Register()
        {
            Server.Add("GET", "v1/user/devices/owner", Auth.User, "GetOwnedDevicesApiRequest", OwnedDevices);
            Server.Add("PUT", "v1/user/devices/owner/{id}", Auth.User, "OwnDeviceApiRequest", Own);
            Server.Add("DELETE", "v1/user/devices/owner/{id}", Auth.User, "RemoveDeviceOwnershipApiRequest", Disown);
            Server.Add("PUT", "v1/user/devices/{id}", Auth.User, "RegisterDeviceApiRequest", RegisterDevice);
            Server.Add("GET", "v1/ipmap", Auth.UserOrClient, "IpMapApiRequest", IpMap);
            Server.Add("GET", "v1/devices/firmware", Auth.User, "FirmwareVersionCheckApiRequest", FirmwareCheck);
            Server.Add("GET", "v1/devices/firmware/files/{file}", Auth.None, "(firmware download by the speaker)", FirmwareFile);
            Server.Add("POST", "v1/analytics/events", Auth.UserOrClient, "PostAnalyticsApiRequest", Analytics);
            Server.Add("POST", "v1/logs", Auth.UserOrClient, "SendLogsApiRequest", Logs);
        }

        private static string Key(string id) => id?.Trim().ToLowerInvariant();

        /// <summary>GET v1/user/devices/owner: <c>{devices:[{friendlyname, serial, devicetype, deviceid}]}</c>.</summary>
        private static Reply OwnedDevices(Call c)
        {
            var devices = S.Owners.Where(o => o.Value == c.User.Id).Select(o =>
            {
                c.User.Devices.TryGetValue(o.Key, out var reg);
                var registered = S.Users.Select(u => u.Devices.TryGetValue(o.Key, out var r) ? r : null).FirstOrDefault(r => r != null);
                reg ??= registered;
                return new JObject
                {
                    ["friendlyname"] = reg?["name"], ["serial"] = reg?["serial_number"],
                    ["devicetype"] = reg?["type"], ["deviceid"] = o.Key
                };
            });
            return Reply.Json(new { devices });
        }

        /// <summary>PUT v1/user/devices/owner/{id}: 409 when another account owns it.</summary>
        private static Reply Own(Call c)
        {
            var id = Key(c.Route("id"));
            if (S.Owners.TryGetValue(id, out var owner) && owner != c.User.Id)
            {
                return Reply.Error(409, "device_already_owned", "this speaker belongs to another account");
            }
            S.Owners[id] = c.User.Id;
            S.Save();
            return Reply.Json(new { deviceid = id, owner = c.User.Id });
        }

        /// <summary>DELETE v1/user/devices/owner/{id}: 409 when the caller does not own it.</summary>
        private static Reply Disown(Call c)
        {
            var id = Key(c.Route("id"));
            if (!S.Owners.TryGetValue(id, out var owner) || owner != c.User.Id)
            {
                return Reply.Error(409, "not_owner", "this account does not own the speaker");
            }
            S.Owners.Remove(id);
            S.Save();
            return Reply.Ok();
        }

        /// <summary>PUT v1/user/devices/{id}: keeps the registration (name, type, serial, firmware, country...) and answers it.</summary>
        private static Reply RegisterDevice(Call c)
        {
            var id = Key(c.Route("id"));
            if (c.BodyToken is not JObject body)
            {
                return Reply.Error(400, "invalid_request", "a JSON registration is needed");
            }
            var record = (JObject)body.DeepClone();
            record["id"] = id;
            record["registered_at"] = DateTimeOffset.UtcNow;
            record["owner"] = S.Owners.TryGetValue(id, out var owner) ? owner : null;
            c.User.Devices[id] = record;
            S.Save();
            return Reply.Json(record);
        }

        /// <summary>GET v1/ipmap: the territory's place (loopback callers are placed in the default territory).</summary>
        private static Reply IpMap(Call c)
        {
            var (code, t) = Content.TerritoryOf(c);
            return Reply.Json(new
            {
                ip = c.Http.Connection.RemoteIpAddress?.MapToIPv4().ToString(),
                continent = t.Value<string>("continent"),
                country = code,
                area = t.Value<string>("area"),
                city = t.Value<string>("city"),
                location = new
                {
                    latitude = t.Value<double>("latitude"), longitude = t.Value<double>("longitude"),
                    accuracy = 50, timezone = t.Value<string>("timezone")
                }
            });
        }

        /// <summary>
        /// GET v1/devices/firmware: 200 with <c>{version, downloadurl, md5}</c> when a newer version of
        /// the model is listed, otherwise 404 (the app reads that as "up to date").
        /// </summary>
        private static Reply FirmwareCheck(Call c)
        {
            var type = c.Query("devicetype");
            var current = c.Query("version");
            if (type == null || current == null)
            {
                return Reply.Error(400, "invalid_request", "devicetype and version are needed");
            }
            var newest = (Server.Catalogue.Root["firmware"] as JArray ?? new JArray()).OfType<JObject>()
                .Where(f => string.Equals(f.Value<string>("devicetype"), type, StringComparison.OrdinalIgnoreCase))
                .Where(f => Newer(f.Value<string>("version"), current))
                .OrderByDescending(f => long.TryParse(f.Value<string>("version"), out var v) ? v : 0).FirstOrDefault();
            if (newest == null)
            {
                return Reply.Error(404, "no_update", $"{type} {current} is up to date");
            }
            var file = $"{newest.Value<string>("devicetype")}-{newest.Value<string>("version")}.bin";
            return Reply.Json(new
            {
                version = newest.Value<string>("version"),
                downloadurl = $"{c.BaseUrl}/v1/devices/firmware/files/{file}",
                md5 = Convert.ToHexString(MD5.HashData(Image(newest))).ToLowerInvariant()
            });
        }

        private static bool Newer(string listed, string current) =>
            long.TryParse(listed, out var a) && long.TryParse(current, out var b) ? a > b : string.CompareOrdinal(listed, current) > 0;

        /// <summary>The firmware image: deterministic bytes of the listed size, headed by model and version.</summary>
        private static byte[] Image(JObject firmware)
        {
            var size = Math.Max(64, firmware.Value<int?>("size") ?? 4096);
            var head = Encoding.ASCII.GetBytes($"RALDALIA-FW {firmware["devicetype"]} {firmware["version"]}\n");
            var data = new byte[size];
            Array.Copy(head, data, Math.Min(head.Length, size));
            for (var i = head.Length; i < size; i++)
            {
                data[i] = (byte)(i * 31 + 7);
            }
            return data;
        }

        private static Reply FirmwareFile(Call c)
        {
            var name = Path.GetFileNameWithoutExtension(c.Route("file") ?? string.Empty);
            var firmware = (Server.Catalogue.Root["firmware"] as JArray ?? new JArray()).OfType<JObject>()
                .FirstOrDefault(f => string.Equals($"{f["devicetype"]}-{f["version"]}", name, StringComparison.OrdinalIgnoreCase));
            return firmware == null ? Reply.Error(404, "not_found", "no such firmware file") : Reply.Bytes(Image(firmware), "application/octet-stream");
        }

        /// <summary>POST v1/analytics/events: a JSON array (or one object) appended as lines to analytics.jsonl.</summary>
        private static Reply Analytics(Call c)
        {
            var events = c.BodyToken as JArray ?? (c.BodyToken is JObject one ? new JArray(one) : null);
            if (events == null || events.Count == 0)
            {
                return Reply.Error(400, "invalid_request", "a JSON array of events is needed");
            }
            var lines = events.Select(e => new JObject
            {
                ["received"] = DateTimeOffset.UtcNow, ["user"] = c.User?.Id, ["event"] = e
            }.ToString(Formatting.None) + "\n");
            File.AppendAllText(Path.Combine(Server.DataDir, "analytics.jsonl"), string.Concat(lines));
            return Reply.Json(new { accepted = events.Count });
        }

        /// <summary>POST v1/logs: the text is appended to logs/&lt;user or "anonymous"&gt;.log.</summary>
        private static Reply Logs(Call c)
        {
            if (c.RawBody.Length == 0)
            {
                return Reply.Error(400, "invalid_request", "no log text");
            }
            var folder = Directory.CreateDirectory(Path.Combine(Server.DataDir, "logs")).FullName;
            var file = Path.Combine(folder, (c.User?.Id ?? "anonymous") + ".log");
            File.AppendAllText(file, $"----- {DateTimeOffset.UtcNow:O} ({c.RawBody.Length} bytes)\n{Encoding.UTF8.GetString(c.RawBody)}\n");
            return Reply.Json(new { stored = c.RawBody.Length });
        }
    }
}
