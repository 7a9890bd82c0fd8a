// Stand-in for the maker's Wi-Fi speaker (a device that cannot be had here): the answers to each Get
// and Set that Teltetec.Core.Domain.DeltaModule's speaker domain sends, with the payloads its MessageFactory parses.
// Called with the device lock held.
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Raldalia.Stubs.Speaker
{
    internal sealed partial class SpeakerDevice
    {
        private const int SubSource = 0x8615;
        private const int SubEq = 0x8630;

        /// <summary>
        /// Transparent settings by Get sub-command (Set = Get+1, Change = Get+2) and their valid values.
        /// </summary>
        private static readonly (int Get, string Name, Func<int, bool> Valid)[] _mcu =
        {
            (0x8600, "auto power", v => v == 0 || v == 10), (0x8605, "brightness", v => v <= 4),
            (0x8610, "position", v => v <= 3), (SubSource, "source", v => v <= 11), (SubEq, "eq", v => v <= 2),
            (0x8635, "bass", v => v <= 12), (0x863A, "treble", v => v <= 12), (0x8640, "loudness", v => v <= 1),
            (0x8645, "logo brightness", v => v <= 10), (0x864A, "balance", v => v <= 34),
        };

        private static readonly string[] _colours = { "1001", "1002", "1003", "1004", "1005", "1006", "2001", "2002", "2003", "2004", "2005", "2006", "2007" };
        private static readonly string[] _eqNames = { "Music", "Movie", "Speech" };
        private static readonly string[] _roomNames = { "Free standing", "Wall", "Corner" };

        private static bool IsExternal(int source) => source == 0 || source == 1 || source == 3 || source == 5 || source == 6;

        private static JToken TryJson(string text)
        {
            try
            {
                return JToken.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private void Handle(Frame f)
        {
            var s = _state;
            switch (f.Type)
            {
                case MsgType.TransparentToMcu: Transparent(f); break;
                case MsgType.Name:
                    Setting(f, "name", s.DisplayName, v => DisplayName(v).Length > 0, v => s.DisplayName = DisplayName(v));
                    break;
                case MsgType.Volume:
                    Setting(f, "volume", s.Volume.ToString(), v => int.TryParse(v, out _), v => (s.Volume = Math.Clamp(int.Parse(v), 0, 100)).ToString());
                    break;
                case MsgType.PowerRequest:
                    Reply(f, Encoding.UTF8.GetBytes(s.Battery.ToString()), 1, MsgType.PowerResponse);
                    Reply(f, Array.Empty<byte>());
                    break;
                case MsgType.PowerResponse:
                case MsgType.PowerChanged: Reply(f, s.Battery.ToString()); break;
                case MsgType.SoftwareVersion: Reply(f, s.Firmware.ToString()); break;
                case MsgType.SerialNumber: Reply(f, s.Serial); break;
                case MsgType.ModuleName: Reply(f, _options.Model); break;
                case MsgType.ChargingState: Reply(f, "0"); break;
                case MsgType.BluetoothCall: Reply(f, "0"); break;
                case MsgType.WiFiSsid: Reply(f, s.Ssid); break;
                case MsgType.WiFiInfo:
                    var bars = s.Rssi >= -50 ? 5 : s.Rssi >= -60 ? 4 : s.Rssi >= -70 ? 3 : s.Rssi >= -80 ? 2 : 1;
                    Reply(f, _setupMode ? "0,-100,0/5" : $"1,{s.Rssi},{bars}/5");
                    break;
                case MsgType.NetworkStatus: Reply(f, _setupMode ? "setup" : "connected"); break;
                case MsgType.MusicCapabilities:
                    Reply(f, new JObject { ["capabilities"] = new JArray(_options.Capabilities.Select(c => new JObject { ["name"] = c })) }.ToString(Formatting.None));
                    break;
                case MsgType.GetChannel:
                case MsgType.SetChannel:
                    Setting(f, "channel", s.Channel.ToString(), v => v == "0" || v == "1" || v == "2", v => (s.Channel = int.Parse(v)).ToString());
                    break;
                case MsgType.GetColour:
                case MsgType.SetColour: Setting(f, "colour", s.Colour, v => _colours.Contains(v), v => s.Colour = v); break;
                case MsgType.GetAllEQs:
                    Reply(f, new JArray(_eqNames.Select((n, i) => new JObject { ["voicingId"] = i.ToString(), ["name"] = n, ["description"] = $"{n} voicing" })).ToString(Formatting.None));
                    break;
                case MsgType.CurrentEQ:
                case MsgType.SetEQ:
                    Setting(f, "eq", s.Mcu[SubEq].ToString(), v => v == "0" || v == "1" || v == "2", v => (s.Mcu[SubEq] = int.Parse(v)).ToString());
                    break;
                case MsgType.GetAllRooms:
                    Reply(f, new JArray(_roomNames.Select((n, i) => new JObject { ["voicingId"] = $"room{i}", ["name"] = n, ["description"] = $"{n} placement" })).ToString(Formatting.None));
                    break;
                case MsgType.GetRoom:
                case MsgType.SetRoom: Setting(f, "room", s.Room, v => Enumerable.Range(0, _roomNames.Length).Any(i => v == $"room{i}"), v => s.Room = v); break;
                case MsgType.PrivateMode:
                    Setting(f, "private mode", s.PrivateMode ? "1" : "0", v => v == "0" || v == "1", v => (s.PrivateMode = v == "1") ? "1" : "0");
                    break;
                case MsgType.FirmwareUpdateMode:
                    Setting(f, "firmware update mode", s.FirmwareAuto ? "AUTO" : "MANUAL", v => v.ToUpperInvariant() == "AUTO" || v.ToUpperInvariant() == "MANUAL",
                        v => (s.FirmwareAuto = v.ToUpperInvariant() == "AUTO") ? "AUTO" : "MANUAL");
                    break;
                case MsgType.StereoPairInfo:
                case MsgType.StereoPairChange: Reply(f, s.PairId.Length > 0 ? $"paired,{s.PairId}" : "unpaired"); break;
                case MsgType.GroupStatus: Reply(f, s.Zone.Length > 0 ? $"Grouped,{s.Zone}" : "Free"); break;
                case MsgType.Link: Link(f); break;
                case MsgType.UnLink:
                    Reply(f, Array.Empty<byte>());
                    Ungroup();
                    break;
                case MsgType.JoinStereoPair:
                    var pair = f.Text.Trim();
                    if (!pair.StartsWith("SYNC_", StringComparison.OrdinalIgnoreCase) && !pair.StartsWith("ASYNC_", StringComparison.OrdinalIgnoreCase))
                    {
                        Reply(f, Array.Empty<byte>(), 2);
                        break;
                    }

                    Reply(f, Array.Empty<byte>());
                    Changed("stereo pair", s.PairId, pair);
                    s.PairId = pair;
                    Push(MsgType.StereoPairChange, $"paired,{pair}");
                    break;
                case MsgType.LeaveStereoPair:
                    Reply(f, Array.Empty<byte>());
                    Changed("stereo pair", s.PairId, string.Empty);
                    s.PairId = string.Empty;
                    Push(MsgType.StereoPairChange, "unpaired");
                    Ungroup();
                    break;
                case MsgType.ScanWiFi:
                    Reply(f, new JArray(_options.Networks.Select(n => new JObject { ["ssid"] = n.Ssid, ["cap"] = n.Capabilities })).ToString(Formatting.None));
                    break;
                case MsgType.ConfigureNetwork: ConfigureNetwork(f); break;
                case MsgType.FactoryReset: FactoryReset(f); break;
                case MsgType.Firmware: Firmware(f); break;
                case MsgType.GetPresets:
                    Reply(f, new JArray(s.Presets.Values.Select(p => { var c = (JObject)p.DeepClone(); c.Remove("password"); return c; })).ToString(Formatting.None));
                    break;
                case MsgType.SetPreset: SetPreset(f); break;
                case MsgType.PlayPreset: PlayPreset(f); break;
                case MsgType.PlayData: Reply(f, PlayDataJson()); break;
                case MsgType.PlayState: Reply(f, s.PlayState.ToString()); break;
                case MsgType.Progress: Reply(f, ProgressJson()); break;
                case MsgType.SourceInfo: Reply(f, new byte[] { SourceChar(), (byte)',', SourceStateByte() }); break;
                case MsgType.SourceChanged: Reply(f, new[] { SourceChar() }); break;
                case MsgType.PlaybackControl: PlaybackControl(f); break;
                case MsgType.SourcePlayControl: SourcePlayControl(f); break;
                default:
                    Log($"unsupported message type 0x{f.Type:X3}: answered with status 2");
                    Reply(f, Array.Empty<byte>(), 2);
                    break;
            }
        }

        /// <summary>
        /// A text setting: a Get (or a Set without payload) reports it; a Set with a valid value stores
        /// it and echoes the stored text, an invalid one is answered with status 2 and the current value
        /// (an empty echo would blank it in the app).
        /// </summary>
        private void Setting(Frame f, string what, string current, Func<string, bool> valid, Func<string, string> store)
        {
            var value = f.Text.Trim();
            if (f.CommandType == MsgType.Set && f.Payload.Length > 0)
            {
                if (!valid(value))
                {
                    Log($"rejected {what} '{value}'");
                    Reply(f, current, 2);
                    return;
                }

                var stored = store(value);
                Changed(what, current, stored);
                current = stored;
            }

            Reply(f, current);
        }

        /// <summary>
        /// The display name from a rename: one line, without a trailing "_serial".
        /// </summary>
        private string DisplayName(string name)
        {
            name = name.Split('\r', '\n')[0].Trim();
            return name.EndsWith("_" + _state.Serial, StringComparison.Ordinal) ? name.Substring(0, name.Length - _state.Serial.Length - 1).Trim() : name;
        }

        private void Link(Frame f)
        {
            var zone = f.Text.Trim();
            if (zone.Length == 0 || _setupMode)
            {
                Reply(f, Array.Empty<byte>(), 2);
                return;
            }

            Reply(f, Array.Empty<byte>());
            Changed("group", _state.Zone.Length > 0 ? $"Grouped,{_state.Zone}" : "Free", $"Grouped,{zone}");
            _state.Zone = zone;
            Push(MsgType.GroupStatus, $"Grouped,{zone}");
        }

        private void Ungroup()
        {
            Changed("group", _state.Zone.Length > 0 ? $"Grouped,{_state.Zone}" : "Free", "Free");
            _state.Zone = string.Empty;
            Push(MsgType.GroupStatus, "Free");
        }

        private void Transparent(Frame f)
        {
            var s = _state;
            if (f.Payload.Length < 2)
            {
                Log("ignored: transparent frame without a sub-command");
                return;
            }

            var sub = f.SubCommand;
            if (sub == 0x8618)
            {
                Reply(f, SourceStatus(sub));
                return;
            }

            if (sub == 0x8620)
            {
                Reply(f, Frame.Transparent(sub, (byte)s.Package));
                return;
            }

            var get = _mcu.FirstOrDefault(m => m.Get == sub);
            if (get.Name != null)
            {
                Reply(f, Frame.Transparent(sub, (byte)s.Mcu[sub]));
                return;
            }

            var set = _mcu.FirstOrDefault(m => m.Get + 1 == sub);
            if (set.Name == null)
            {
                Log($"unsupported sub-command 0x{sub:X4}: answered with status 2");
                Reply(f, Frame.Transparent(sub), 2);
                return;
            }

            var value = f.Payload.Length > 2 ? f.Payload[2] : -1;
            if (value < 0 || !set.Valid(value) || (set.Get == SubSource && IsExternal(value) && (s.SourceFlags & (1 << value)) == 0))
            {
                Log($"rejected {set.Name} {value}");
                Reply(f, Frame.Transparent(sub), 2);
                return;
            }

            Reply(f, Frame.Transparent(sub));
            var old = s.Mcu[set.Get];
            Changed(set.Name, old, value);
            s.Mcu[set.Get] = value;
            Push(MsgType.Set, MsgType.TransparentFromMcu, Frame.Transparent(set.Get + 2, (byte)value));
            if (set.Get == SubSource)
            {
                Push(MsgType.Set, MsgType.TransparentFromMcu, SourceStatus(0x8619));
                if (old != value && (IsExternal(value) || IsExternal(old)))
                {
                    // A live input plays as soon as it is chosen; leaving one stops playback.
                    SetContent(null);
                    SetPlayState(IsExternal(value) ? 0 : 1);
                    Push(MsgType.PlayData, PlayDataJson());
                }

                Push(MsgType.Get, MsgType.SourceChanged, new[] { SourceChar() });
            }
        }

        /// <summary>
        /// Source status: exactly six bytes, <c>86 18|19 00 00 00 flags</c>, bit i = source i connected.
        /// </summary>
        private byte[] SourceStatus(int sub) => Frame.Transparent(sub, 0, 0, 0, (byte)_state.SourceFlags);

        private void SelectSource(int source)
        {
            if (_state.Mcu[SubSource] != source)
            {
                Changed("source", _state.Mcu[SubSource], source);
                _state.Mcu[SubSource] = source;
                Push(MsgType.Set, MsgType.TransparentFromMcu, Frame.Transparent(SubSource + 2, (byte)source));
                Push(MsgType.Set, MsgType.TransparentFromMcu, SourceStatus(0x8619));
            }
        }

        private void ConfigureNetwork(Frame f)
        {
            // ssid,password,security[,wepKeyIndex,wepBits,wepType],method,dhcp (no escaping).
            var parts = f.Text.Split(',');
            var valid = (parts.Length == 5 || parts.Length == 8) && parts[0].Length > 0 &&
                        int.TryParse(parts[2], out var security) && security >= 0 && security <= 4 && (security == 4) == (parts.Length == 8) &&
                        int.TryParse(parts[^2], out _) && (parts[^1] == "0" || parts[^1] == "1");
            if (!valid)
            {
                Log("rejected ConfigureNetwork: malformed settings");
                Reply(f, Array.Empty<byte>(), 2);
                return;
            }

            Reply(f, Array.Empty<byte>());
            if (_moving)
            {
                return;
            }

            var ssid = parts[0];
            var known = _options.Networks.FirstOrDefault(n => n.Ssid == ssid);
            var joins = known?.Password == null || known.Password == parts[1];
            var oldSsid = _state.Ssid;
            Log($"network settings accepted: '{ssid}' ({(joins ? "joining" : "wrong password: cannot join")})");
            if (_setupMode)
            {
                MoveTo(joins ? _options.Address : _options.SetupAddress, !joins, 1500, () => _state.Ssid = joins ? ssid : string.Empty);
            }
            else
            {
                MoveTo(_options.Address, false, 3000, () =>
                {
                    Changed("wifi", oldSsid, joins ? ssid : oldSsid);
                    _state.Ssid = joins ? ssid : oldSsid;
                });
            }
        }

        private void FactoryReset(Frame f)
        {
            Reply(f, Array.Empty<byte>());
            if (_moving)
            {
                return;
            }

            Log("factory reset");
            _firmwareCts?.Cancel();
            SendByebye();
            var toSetup = _options.SetupAddress != null;
            MoveTo(toSetup ? _options.SetupAddress : _options.Address, toSetup, 3000, () =>
            {
                _state = _initial.Copy();
                if (toSetup)
                {
                    _state.Ssid = string.Empty;
                }
            });
        }

        private void SetPreset(Frame f)
        {
            var preset = TryJson(f.Text) as JObject;
            var id = preset?["channel_id"]?.Type == JTokenType.Integer ? (int)preset["channel_id"] : -1;
            if (id < 1 || id > 5 || string.IsNullOrEmpty((string)preset["channel_identity"]))
            {
                Log("rejected SetPreset: needs channel_id 1..5 and a channel_identity");
                Reply(f, Array.Empty<byte>(), 2);
                return;
            }

            Reply(f, Array.Empty<byte>());
            _state.Presets.TryGetValue(id, out var old);
            Changed($"preset {id}", (string)old?["channel_name"] ?? "(empty)", (string)preset["channel_name"] ?? string.Empty);
            _state.Presets[id] = preset;
        }

        private void PlayPreset(Frame f)
        {
            var s = _state;
            var request = TryJson(f.Text) as JObject;
            var id = (string)request?["play_identity"];
            if (string.IsNullOrEmpty(id))
            {
                Log("rejected PlayPreset: no play_identity");
                Reply(f, Array.Empty<byte>(), 2);
                return;
            }

            var title = (string)request["play_title"] ?? string.Empty;
            var type = (string)request["play_type"] ?? string.Empty;
            if (type == "channel" && title == "channel" && int.TryParse(id, out var number))
            {
                if (IsExternal(s.Mcu[SubSource]))
                {
                    // The app sends PlayPreset(source id) after choosing a live input: play that input.
                    Reply(f, Array.Empty<byte>());
                    SetPlayState(0);
                    return;
                }

                if (!s.Presets.TryGetValue(number, out var preset))
                {
                    Log($"rejected PlayPreset: preset {number} is empty");
                    Reply(f, Array.Empty<byte>(), 2);
                    return;
                }

                Reply(f, Array.Empty<byte>());
                SetContent(LoadTracks(new PlayContent { Id = (string)preset["channel_identity"], Title = (string)preset["channel_name"] ?? string.Empty, Type = (string)preset["channel_type"], Preset = number }));
                SelectSource(6 + number);
            }
            else
            {
                Reply(f, Array.Empty<byte>());
                var start = request["start_index"]?.Type == JTokenType.Integer ? (int?)request["start_index"] : null;
                SetContent(LoadTracks(new PlayContent { Id = id, Title = title, Type = type, Index = start }));
                SelectSource(2);
            }

            SetPlayState(0);
            Push(MsgType.PlayData, PlayDataJson());
            Push(MsgType.Get, MsgType.SourceChanged, new[] { SourceChar() });
        }

        private void PlaybackControl(Frame f)
        {
            var word = f.Text.Trim().ToUpperInvariant();
            var content = _state.Content;
            var playable = content != null || IsExternal(_state.Mcu[SubSource]);
            switch (word)
            {
                case "PLAY" when playable:
                    Reply(f, Array.Empty<byte>());
                    SetPlayState(0);
                    break;
                case "PAUSE":
                    Reply(f, Array.Empty<byte>());
                    SetPlayState(_state.PlayState == 0 ? 2 : _state.PlayState);
                    break;
                case "STOP":
                    Reply(f, Array.Empty<byte>());
                    SetPlayState(1);
                    break;
                case "NEXT" when content?.Index != null:
                case "PREV" when content?.Index != null:
                    Reply(f, Array.Empty<byte>());
                    SkipTrack(word == "NEXT" ? 1 : -1);
                    break;
                default:
                    Log($"cannot {word}: {(playable ? "not a list" : "nothing to play")}");
                    Reply(f, Array.Empty<byte>(), 2);
                    break;
            }
        }

        private void SourcePlayControl(Frame f)
        {
            // 0 Play, 1 Stop, 2 Pause, 3 Next, 4 Previous, 5 Toggle.
            var playable = _state.Content != null || IsExternal(_state.Mcu[SubSource]);
            if (!int.TryParse(f.Text.Trim(), out var command) || command < 0 || command > 5 ||
                (!playable && (command == 0 || (command == 5 && _state.PlayState != 0))))
            {
                Reply(f, Array.Empty<byte>(), 2);
                return;
            }

            Reply(f, Array.Empty<byte>());
            if (command == 3 || command == 4)
            {
                if (_state.Content?.Index != null)
                {
                    SkipTrack(command == 3 ? 1 : -1);
                }

                return;
            }

            SetPlayState(command == 0 ? 0 : command == 1 ? 1 : command == 2 ? 2 : _state.PlayState == 0 ? 2 : 0);
        }

        private void SkipTrack(int step)
        {
            var content = _state.Content;
            var index = Math.Max(0, Math.Min(content.Index.Value + step, (content.Tracks?.Count ?? int.MaxValue) - 1));
            Changed("track", content.Index.Value + 1, index + 1);
            content.Index = index;
            _state.PlayedSeconds = 0;
            _state.PlayStartedUtc = DateTime.UtcNow;
            SetPlayState(0);
            Push(MsgType.PlayData, PlayDataJson());
        }

        /// <summary>
        /// A cloud playable (type "teltetec"): its tracks from the cloud (<c>v1/devices/playables/{id}</c>), as the real
        /// speaker gets them from the maker's cloud, starting at the given index; one without tracks (a station) or that
        /// cannot be fetched plays as a station.
        /// </summary>
        private PlayContent LoadTracks(PlayContent content)
        {
            if (content.Type != "teltetec")
            {
                return content;
            }

            var url = $"{_options.ApiUrl.TrimEnd('/')}/v1/devices/playables/{Uri.EscapeDataString(content.Id)}";
            if (!LoopbackHttp(url, out var uri))
            {
                Log($"cloud '{_options.ApiUrl}' is not on a loopback http address: playable {content.Id} not fetched");
            }
            else
            {
                try
                {
                    using var handler = new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false };
                    using var http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
                    using var response = http.Send(new HttpRequestMessage(HttpMethod.Get, uri));
                    var body = response.IsSuccessStatusCode ? TryJson(response.Content.ReadAsStringAsync().Result) : null;
                    content.Tracks = body?["tracks"] as JArray;
                    Log($"playable {content.Id} from {uri.Authority}: HTTP {(int)response.StatusCode}, {content.Tracks?.Count ?? 0} tracks");
                }
                catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
                {
                    Log($"playable {content.Id} could not be fetched: {e.Message}");
                }
            }

            content.Index = content.Tracks?.Count > 0 ? Math.Clamp(content.Index ?? 0, 0, content.Tracks.Count - 1) : null;
            return content;
        }

        private static bool LoopbackHttp(string url, out Uri uri) =>
            Uri.TryCreate(url, UriKind.Absolute, out uri) && (uri.Scheme == "http" || uri.Scheme == "https") &&
            uri.IsLoopback && (uri.Host == "localhost" || uri.HostNameType == UriHostNameType.IPv4);

        private void SetContent(PlayContent content)
        {
            Changed("playing", Describe(_state.Content), Describe(content));
            _state.Content = content;
            _state.PlayedSeconds = 0;
            _state.PlayStartedUtc = DateTime.UtcNow;
        }

        private static string Describe(PlayContent c) =>
            c == null ? "(nothing)" : $"{c.Type} '{c.Title}' [{c.Id}]{(c.Index != null ? $" track {c.Index + 1}" : string.Empty)}{(c.Preset != null ? $" preset {c.Preset}" : string.Empty)}";

        /// <summary>
        /// Sets the play state (0 playing, 1 stopped, 2 paused) and pushes it (0x033).
        /// </summary>
        private void SetPlayState(int state)
        {
            var s = _state;
            if (s.PlayState == 0 && state != 0)
            {
                s.PlayedSeconds += (DateTime.UtcNow - s.PlayStartedUtc).TotalSeconds;
            }
            else if (s.PlayState != 0 && state == 0)
            {
                s.PlayStartedUtc = DateTime.UtcNow;
            }

            if (state == 1)
            {
                s.PlayedSeconds = 0;
            }

            Changed("play state", PlayStateName(s.PlayState), PlayStateName(state));
            s.PlayState = state;
            Push(MsgType.PlayState, state.ToString());
        }

        private static string PlayStateName(int state) => state == 0 ? "playing" : state == 2 ? "paused" : "stopped";

        private string PlayDataJson()
        {
            var c = _state.Content;
            if (c == null)
            {
                return new JObject
                {
                    ["play_title"] = string.Empty, ["play_subtitle"] = string.Empty, ["play_identity"] = string.Empty,
                    ["play_type"] = JValue.CreateNull(), ["play_preset_available"] = false, ["play_object"] = JValue.CreateNull(),
                }.ToString(Formatting.None);
            }

            var list = c.Index != null;
            var playObject = list && c.Tracks?[c.Index.Value] is JObject track
                ? new JObject(track) { ["controls"] = new JObject { ["can_skip_next"] = c.Index + 1 < c.Tracks.Count, ["can_skip_prev"] = c.Index > 0 } }
                : list
                ? new JObject { ["type"] = "song", ["Name"] = $"{c.Title} - track {c.Index + 1}", ["ArtistName"] = c.Title }
                : new JObject { ["type"] = "internetradio", ["Name"] = c.Title, ["controls"] = new JObject { ["can_skip_next"] = false, ["can_skip_prev"] = false } };
            return new JObject
            {
                ["play_title"] = c.Title, ["play_subtitle"] = list ? $"Track {c.Index + 1}" : string.Empty, ["play_identity"] = c.Id,
                ["play_type"] = c.Type, ["play_preset_available"] = !list, ["play_object"] = playObject.ToString(Formatting.None),
            }.ToString(Formatting.None);
        }

        private string ProgressJson()
        {
            var s = _state;
            if (s.Content == null)
            {
                return string.Empty;
            }

            var seconds = s.PlayedSeconds + (s.PlayState == 0 ? (DateTime.UtcNow - s.PlayStartedUtc).TotalSeconds : 0);
            return new JObject
            {
                ["current"] = ((int)seconds).ToString(), ["total"] = "0",
                ["song_ref"] = $"{s.Content.Id}:{s.Content.Index ?? 0}", ["play_identity"] = s.Content.Id,
            }.ToString(Formatting.None);
        }

        /// <summary>
        /// The app's AudioSource character for SourceInfo: 'A' Bluetooth, 'B' external input, '?' preset,
        /// '4' Spotify, '9' TuneIn, '>' other streams, '0' nothing.
        /// </summary>
        private byte SourceChar()
        {
            var source = _state.Mcu[SubSource];
            var c = _state.Content;
            var type = c?.Type?.ToLowerInvariant();
            return source == 1 ? (byte)'A' : IsExternal(source) ? (byte)'B' : c == null ? (byte)'0' :
                   c.Preset != null ? (byte)'?' : type == "spotify" ? (byte)'4' : type == "tunein" ? (byte)'9' : (byte)'>';
        }

        /// <summary>
        /// AudioSourceState number: Bluetooth 8 streaming / 3 connected / 1 connectable; external input
        /// 1 (Connectable, the app's "playing") / 3 (Connected, standing in for the missing "Paused").
        /// </summary>
        private byte SourceStateByte()
        {
            var source = _state.Mcu[SubSource];
            var playing = _state.PlayState == 0;
            if (source == 1)
            {
                return (byte)((_state.SourceFlags & 2) == 0 ? 1 : playing ? 8 : 3);
            }

            return (byte)(IsExternal(source) ? (playing ? 1 : 3) : 0);
        }

        private void Firmware(Frame f)
        {
            var s = _state;
            var request = TryJson(f.Text) as JObject;
            var control = request?["Control"]?.Type == JTokenType.Integer ? (int)request["Control"] : -1;
            var seq = request?["Sequence"] ?? request?["SEQ"];
            var sequence = seq?.Type == JTokenType.Integer ? (int)seq : 0;
            var result = s.FirmwareResult;
            switch (control)
            {
                case 0:
                    break;
                case 6 when s.FirmwareState != 3 && s.FirmwareState != 5:
                    FirmwareState(3, 0);
                    _firmwareCts?.Cancel();
                    _firmwareCts = new CancellationTokenSource();
                    var url = (string)request["ControlContent"];
                    var token = _firmwareCts.Token;
                    _ = Task.Run(() => DownloadFirmware(url, token));
                    result = 0;
                    break;
                case 4 when s.FirmwareState == 4 && s.FirmwareResult == 0:
                    FirmwareState(5, 0);
                    result = 0;
                    var updateToken = _firmwareCts?.Token ?? CancellationToken.None;
                    _ = Task.Delay(5000, updateToken).ContinueWith(t =>
                    {
                        lock (_lock)
                        {
                            if (!t.IsCanceled && _state.FirmwareState == 5)
                            {
                                Changed("firmware", _state.Firmware, _options.UpdateVersion);
                                _state.Firmware = _options.UpdateVersion;
                                FirmwareState(6, 0);
                            }
                        }
                    });
                    break;
                case 255:
                    _firmwareCts?.Cancel();
                    FirmwareState(0, 0);
                    result = 0;
                    break;
                default:
                    // Not possible now (busy, nothing downloaded, unknown control): IllegalRequest.
                    Log($"firmware control {control} refused in state {s.FirmwareState}");
                    result = 6;
                    break;
            }

            Reply(f, new JObject
            {
                ["Control"] = control < 0 ? 0 : control, ["SEQ"] = sequence, ["ControlResult"] = result,
                ["UpdateState"] = s.FirmwareState, ["Content"] = string.Empty,
            }.ToString(Formatting.None), (byte)(request == null ? 2 : 1));
        }

        private void FirmwareState(int state, int result)
        {
            Changed("firmware update", $"state {_state.FirmwareState} result {_state.FirmwareResult}", $"state {state} result {result}");
            _state.FirmwareState = state;
            _state.FirmwareResult = result;
        }

        /// <summary>
        /// Fetches the package (loopback http/https only, no proxy, no redirects); at least 3 s in
        /// DownloadingUpdate, then WaitUpgrade with Success, NetDisconnect (2), NoPackage (4) or
        /// PackageBroken (5).
        /// </summary>
        private async Task DownloadFirmware(string url, CancellationToken token)
        {
            var started = DateTime.UtcNow;
            int result;
            if (!LoopbackHttp(url, out var uri))
            {
                Log($"firmware package '{url}' is not on a loopback http address: not fetched");
                result = 2;
            }
            else
            {
                try
                {
                    using var handler = new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false };
                    using var http = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(60) };
                    using var response = await http.GetAsync(uri, token);
                    var body = response.IsSuccessStatusCode ? await response.Content.ReadAsByteArrayAsync(token) : null;
                    result = body == null ? 4 : body.Length == 0 ? 5 : 0;
                    Log($"firmware package {uri}: HTTP {(int)response.StatusCode}, {body?.Length ?? 0} bytes" +
                        (body?.Length > 0 ? $", md5 {Convert.ToHexString(MD5.HashData(body)).ToLowerInvariant()}" : string.Empty));
                }
                catch (OperationCanceledException) when (token.IsCancellationRequested)
                {
                    return;
                }
                catch (Exception e)
                {
                    Log($"firmware package {uri} could not be fetched: {e.Message}");
                    result = 2;
                }
            }

            var wait = TimeSpan.FromSeconds(3) - (DateTime.UtcNow - started);
            if (wait > TimeSpan.Zero)
            {
                try
                {
                    await Task.Delay(wait, token);
                }
                catch (OperationCanceledException)
                {
                    return;
                }
            }

            lock (_lock)
            {
                if (!token.IsCancellationRequested && _state.FirmwareState == 3)
                {
                    FirmwareState(4, result);
                }
            }
        }
    }
}
