// Stand-in for the maker's Wi-Fi speaker (a device that cannot be had here): its state, its sockets,
// announcements (heartbeats, alive, byebye), pushed state changes with their confirmations, and the
// moves between setup mode and normal mode. The command handlers are in SpeakerCommands.cs.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace Raldalia.Stubs.Speaker
{
    /// <summary>
    /// What is playing from the speaker's own network sources: a station, a list (with a track index)
    /// or a stored preset; a cloud playable's tracks as the cloud gave them.
    /// </summary>
    internal sealed class PlayContent
    {
        public string Id, Title, Type;
        public int? Index, Preset;
        public JArray Tracks;
    }

    /// <summary>
    /// Everything the speaker remembers. Transparent (MCU) values are kept by their Get sub-command.
    /// </summary>
    internal sealed class SpeakerState
    {
        public string DisplayName, Serial, Ssid, Colour, Zone = string.Empty, PairId = string.Empty, Room = "room0";
        public int Volume, Battery, Rssi, Firmware, Channel, SourceFlags, Package = 7, PlayState = 1, FirmwareState, FirmwareResult;
        public bool PrivateMode, FirmwareAuto = true;
        public PlayContent Content;
        public DateTime PlayStartedUtc = DateTime.UtcNow;
        public double PlayedSeconds;
        public Dictionary<int, int> Mcu = new Dictionary<int, int>
        {
            [0x8600] = 10, [0x8605] = 2, [0x8610] = 3, [0x8615] = 2, [0x8630] = 0,
            [0x8635] = 6, [0x863A] = 6, [0x8640] = 1, [0x8645] = 2, [0x864A] = 17,
        };
        public SortedDictionary<int, JObject> Presets = new SortedDictionary<int, JObject>();

        /// <summary>
        /// A deep enough copy to restore after a factory reset.
        /// </summary>
        public SpeakerState Copy()
        {
            var copy = (SpeakerState)MemberwiseClone();
            copy.Mcu = new Dictionary<int, int>(Mcu);
            copy.Presets = new SortedDictionary<int, JObject>(Presets);
            return copy;
        }
    }

    /// <summary>
    /// One stand-in speaker: binds its address, announces itself and serves the app's protocol.
    /// </summary>
    internal sealed partial class SpeakerDevice
    {
        private const int AppReplyPort = 7778;
        private const int AppChangePort = 3333;
        private const int ChangePort = 3334;
        private const int DiscoveryPort = 1800;

        private readonly SpeakerOptions _options;
        private readonly object _lock = new object();
        private readonly Random _random = new Random();
        private readonly Dictionary<(int, int), int> _pendingPushes = new Dictionary<(int, int), int>();
        private readonly SpeakerState _initial;
        private SpeakerState _state;
        private Endpoint _endpoint;
        private bool _setupMode;
        private bool _moving;
        private int _pushVersion;
        private string _lastAnnouncement;
        private CancellationTokenSource _firmwareCts;

        /// <summary>
        /// The pair of sockets on one address: commands in / replies out, and confirmations in /
        /// pushes out.
        /// </summary>
        private sealed class Endpoint
        {
            public IPAddress Address;
            public UdpClient Commands, Changes;
            public CancellationTokenSource Cts = new CancellationTokenSource();
        }

        /// <summary>
        /// Creates the speaker with its starting state from the options.
        /// </summary>
        public SpeakerDevice(SpeakerOptions options)
        {
            _options = options;
            var cut = options.Name.LastIndexOf('_');
            _initial = new SpeakerState
            {
                DisplayName = options.Name.Substring(0, cut),
                Serial = options.Name.Substring(cut + 1),
                Ssid = options.Ssid,
                Colour = options.Colour,
                Volume = options.Volume,
                Battery = options.Battery,
                Rssi = options.Rssi,
                Firmware = options.Firmware,
                SourceFlags = options.SourceFlags,
            };
            _state = _initial.Copy();
            if (options.Spotify != null)
            {
                // Spotify Connect: a phone's Spotify app has the speaker play a Spotify track from its network source.
                SetContent(new PlayContent { Id = "spotify:connect", Title = options.Spotify, Type = "spotify", Index = 0 });
                SetPlayState(0);
            }
        }

        private string FullName => $"{_state.DisplayName}_{_state.Serial}";

        private IPEndPoint App(int port) => new IPEndPoint(_options.AppAddress, port);

        /// <summary>
        /// Runs until the token is cancelled: discovery listener, endpoint, heartbeats every 2 s; then
        /// a byebye.
        /// </summary>
        public async Task RunAsync(CancellationToken stop)
        {
            Log($"starting: id {_options.Id}, model {_options.Model}, firmware {_state.Firmware}, app {_options.AppAddress}, " +
                $"setup address {_options.SetupAddress?.ToString() ?? "(none)"}, discovery {_options.DiscoveryAddress?.ToString() ?? "(none)"}");
            if (_options.Setup)
            {
                _state.Ssid = string.Empty;
            }

            StartEndpoint(_options.Setup ? _options.SetupAddress : _options.Address, _options.Setup);
            UdpClient discovery = StartDiscovery(stop);
            while (!stop.IsCancellationRequested)
            {
                try
                {
                    await Task.Delay(2000, stop);
                }
                catch (OperationCanceledException)
                {
                    break;
                }

                lock (_lock)
                {
                    SendHeartbeat();
                }
            }

            lock (_lock)
            {
                SendByebye();
                _firmwareCts?.Cancel();
            }

            StopEndpoint();
            discovery?.Dispose();
            Log("stopped");
        }

        private static UdpClient Bind(IPAddress address, int port, bool reuse = false)
        {
            var client = new UdpClient(AddressFamily.InterNetwork);
            if (reuse)
            {
                client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            }

            client.Client.Bind(new IPEndPoint(address, port));
            return client;
        }

        private void StartEndpoint(IPAddress address, bool setup)
        {
            var endpoint = new Endpoint { Address = address, Commands = Bind(address, _options.Port) };
            try
            {
                endpoint.Changes = Bind(address, ChangePort);
            }
            catch
            {
                endpoint.Commands.Dispose();
                throw;
            }

            lock (_lock)
            {
                _endpoint = endpoint;
                _setupMode = setup;
                _pendingPushes.Clear();
                Log($"up on {address}:{_options.Port} (+{ChangePort}) in {(setup ? "setup mode" : "normal mode")}, Wi-Fi '{_state.Ssid}'");
                SendHeartbeat();
                SendHeartbeat();
            }

            _ = ReceiveLoop(endpoint.Commands, endpoint.Cts.Token, result => OnCommand(endpoint, result));
            _ = ReceiveLoop(endpoint.Changes, endpoint.Cts.Token, result => OnConfirmation(endpoint, result));
        }

        private void StopEndpoint()
        {
            Endpoint endpoint;
            lock (_lock)
            {
                endpoint = _endpoint;
                _endpoint = null;
                _pendingPushes.Clear();
            }

            if (endpoint != null)
            {
                endpoint.Cts.Cancel();
                endpoint.Commands.Dispose();
                endpoint.Changes.Dispose();
                Log($"down on {endpoint.Address}");
            }
        }

        /// <summary>
        /// Listens for M-SEARCH on the discovery address when that is a loopback address other than the
        /// app's own (binding the app's address would take the app's port 1800).
        /// </summary>
        private UdpClient StartDiscovery(CancellationToken stop)
        {
            var address = _options.DiscoveryAddress;
            if (address == null || address.Equals(_options.AppAddress))
            {
                return null;
            }

            var client = Bind(address, DiscoveryPort, reuse: true);
            _ = ReceiveLoop(client, stop, result =>
            {
                var text = Encoding.UTF8.GetString(result.Buffer);
                if (!text.StartsWith("M-SEARCH", StringComparison.Ordinal))
                {
                    return;
                }

                lock (_lock)
                {
                    Log($"<- M-SEARCH from {result.RemoteEndPoint}");
                    SendHeartbeat();
                    if (_endpoint != null && IPAddress.IsLoopback(result.RemoteEndPoint.Address) && !result.RemoteEndPoint.Address.Equals(address))
                    {
                        Send(_endpoint.Commands, Encoding.UTF8.GetBytes(Announcement("NOTIFY * HTTP/1.1", "ssdp-alive")), result.RemoteEndPoint);
                    }
                }
            });
            return client;
        }

        private async Task ReceiveLoop(UdpClient client, CancellationToken token, Action<UdpReceiveResult> handle)
        {
            while (!token.IsCancellationRequested)
            {
                UdpReceiveResult result;
                try
                {
                    result = await client.ReceiveAsync(token);
                }
                catch (Exception e) when (e is OperationCanceledException || e is ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException e)
                {
                    Log($"receive error: {e.Message}");
                    continue;
                }

                try
                {
                    handle(result);
                }
                catch (Exception e)
                {
                    Log($"error handling a datagram from {result.RemoteEndPoint}: {e.Message}");
                }
            }
        }

        private void OnCommand(Endpoint endpoint, UdpReceiveResult result)
        {
            var frame = Frame.Parse(result.Buffer);
            lock (_lock)
            {
                if (_endpoint != endpoint)
                {
                    return;
                }

                if (frame == null)
                {
                    Log($"<- ignored {result.Buffer.Length}-byte datagram from {result.RemoteEndPoint} (not a frame)");
                    return;
                }

                Log($"<- {frame}");
                Handle(frame);
            }
        }

        /// <summary>
        /// The app confirms every push with the same type (and sub-command) to port 3334.
        /// </summary>
        private void OnConfirmation(Endpoint endpoint, UdpReceiveResult result)
        {
            var frame = Frame.Parse(result.Buffer);
            if (frame == null)
            {
                return;
            }

            lock (_lock)
            {
                var key = (frame.Type, frame.SubCommand);
                var known = _pendingPushes.Remove(key);
                Log($"<- confirmation {MsgType.NameOf(frame.Type)}{(frame.SubCommand != 0 ? $" sub=0x{frame.SubCommand:X4}" : string.Empty)}{(known ? string.Empty : " (nothing pending)")}");
            }
        }

        private void Send(UdpClient client, byte[] data, IPEndPoint target)
        {
            if (!IPAddress.IsLoopback(target.Address))
            {
                Log($"refused to send to {target}: not a loopback address");
                return;
            }

            try
            {
                client.Send(data, data.Length, target);
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                Log($"send to {target} failed: {e.Message}");
            }
        }

        /// <summary>
        /// Replies to the app's reply port with the request's command type, message type and sequence.
        /// </summary>
        private void Reply(Frame request, byte[] payload, byte status = 1, int? type = null)
        {
            if (_endpoint == null)
            {
                return;
            }

            Send(_endpoint.Commands, Frame.Build(request.CommandType, type ?? request.Type, status, request.Seq, payload), App(AppReplyPort));
            if (status != 1)
            {
                Log($"-> reply {MsgType.NameOf(type ?? request.Type)} status {status}");
            }
        }

        private void Reply(Frame request, string text, byte status = 1) => Reply(request, Encoding.UTF8.GetBytes(text ?? string.Empty), status);

        /// <summary>
        /// Pushes a state change to the app's state port. The newest push of each type (and
        /// sub-command) waits for its confirmation and is re-sent once after 1 s if none came; an older
        /// push of the same kind is never re-sent, so a stale value cannot overtake a newer one.
        /// </summary>
        private void Push(byte commandType, int type, byte[] payload)
        {
            if (_endpoint == null)
            {
                return;
            }

            var endpoint = _endpoint;
            var data = Frame.Build(commandType, type, 1, (byte)_random.Next(1, 255), payload);
            var frame = Frame.Parse(data);
            var key = (type, frame.SubCommand);
            var version = ++_pushVersion;
            _pendingPushes[key] = version;
            Send(endpoint.Changes, data, App(AppChangePort));
            Log($"-> push {frame}");
            _ = Task.Delay(1000).ContinueWith(_ =>
            {
                lock (_lock)
                {
                    if (_endpoint == endpoint && _pendingPushes.TryGetValue(key, out var pending) && pending == version)
                    {
                        _pendingPushes.Remove(key);
                        Send(endpoint.Changes, data, App(AppChangePort));
                        Log($"-> push re-sent (not confirmed) {MsgType.NameOf(type)}");
                    }
                }
            });
        }

        private void Push(int type, string text) => Push(MsgType.Get, type, Encoding.UTF8.GetBytes(text));

        private string Announcement(string firstLine, string nts)
        {
            var s = _state;
            var group = _setupMode || s.Zone.Length == 0 ? 'F' : 'G';
            var channel = s.Channel == 1 ? 'L' : s.Channel == 2 ? 'R' : 'S';
            var playing = s.PlayState == 0 ? 'P' : 'N';
            return $"{firstLine}\r\nDEVICENAME: {FullName}\r\nDEVICEID: {_options.Id}\r\nIPADDR: {_endpoint?.Address}\r\n" +
                   $"PORT: {_options.Port}\r\nZONEID: {s.Zone}\r\nDEVICESTATE: {group},{channel},{playing}\r\nNTS: {nts}\r\n" +
                   $"VENDOR: RALDALIA\r\nCOLORCODE: {s.Colour}\r\nFWVERSION: {s.Firmware}\r\nSTEREOPAIRID: {s.PairId}\r\n\r\n";
        }

        /// <summary>
        /// Heartbeat to the app's reply port (the app's 7778 path creates and refreshes devices).
        /// </summary>
        private void SendHeartbeat()
        {
            if (_endpoint == null)
            {
                return;
            }

            var text = Announcement("HTTP/1.1 200 OK", "ssdp-alive");
            if (text != _lastAnnouncement)
            {
                _lastAnnouncement = text;
                Log($"-> announce {text.Replace("\r\n\r\n", string.Empty).Replace("\r\n", " | ")}");
            }

            Send(_endpoint.Commands, Encoding.UTF8.GetBytes(text), App(AppReplyPort));
        }

        private void SendByebye()
        {
            if (_endpoint == null)
            {
                return;
            }

            var data = Encoding.UTF8.GetBytes(Announcement("NOTIFY * HTTP/1.1", "ssdp-byebye"));
            Send(_endpoint.Commands, data, App(DiscoveryPort));
            if (_options.DiscoveryAddress != null && !_options.DiscoveryAddress.Equals(_options.AppAddress))
            {
                Send(_endpoint.Commands, data, new IPEndPoint(_options.DiscoveryAddress, DiscoveryPort));
            }

            Log("-> byebye");
        }

        /// <summary>
        /// Goes silent, then comes back up on the given address after the delay (a network change, a
        /// factory reset, or leaving setup mode).
        /// </summary>
        private void MoveTo(IPAddress address, bool setup, int silentMs, Action whileDown = null)
        {
            _moving = true;
            _ = Task.Run(async () =>
            {
                await Task.Delay(500);
                StopEndpoint();
                await Task.Delay(silentMs);
                lock (_lock)
                {
                    whileDown?.Invoke();
                }

                try
                {
                    StartEndpoint(address, setup);
                }
                catch (SocketException e)
                {
                    Log($"cannot come back up on {address}: {e.Message}");
                }
                finally
                {
                    _moving = false;
                }
            });
        }

        private void Changed<T>(string what, T from, T to)
        {
            if (!EqualityComparer<T>.Default.Equals(from, to))
            {
                Log($"state {what}: {from} -> {to}");
            }
        }

        private void Log(string message)
        {
            Console.WriteLine($"{DateTime.Now:HH:mm:ss.fff} [{_state?.DisplayName ?? _options.Name} {_endpoint?.Address?.ToString() ?? "-"}] {message}");
        }
    }
}
