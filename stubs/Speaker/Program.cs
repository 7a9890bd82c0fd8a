// Stand-in for the maker's Wi-Fi speaker (a device that cannot be had here): command line and start.
// One process is one speaker on its own loopback address (127.0.0.2, 127.0.0.3, ...). It keeps its own
// state, announces itself to the app with heartbeats, answers the app's Gets and Sets, pushes state
// changes, links/unlinks groups, joins/leaves stereo pairs, runs firmware updates and, in setup mode,
// takes ConfigureNetwork and reappears at its own address.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace Raldalia.Stubs.Speaker
{
    /// <summary>
    /// A Wi-Fi network the speaker can see: SSID, capabilities text and, when given, the password it
    /// accepts.
    /// </summary>
    internal sealed record WifiNetwork(string Ssid, string Capabilities, string Password = null);

    /// <summary>
    /// The speaker's command-line settings. Every address must be an IPv4 address in 127.0.0.0/8.
    /// </summary>
    internal sealed class SpeakerOptions
    {
        public IPAddress Address, SetupAddress, DiscoveryAddress, AppAddress = IPAddress.Loopback;
        public bool Setup;
        public string Name, Id, Model, Ssid = "HomeNet", Colour = "1003", ApiUrl, Spotify;
        public List<string> Capabilities = new List<string> { "http", "https" };
        public int Port = 7777, Firmware = 350, UpdateVersion, Volume = 25, Battery = 80, Rssi = -45, SourceFlags = 0x07;
        public List<WifiNetwork> Networks = new List<WifiNetwork> { new WifiNetwork("HomeNet", "[WPA2-PSK-CCMP][ESS]"), new WifiNetwork("Cafe", "[ESS]") };

        public const string Usage =
            "usage: Speaker --address 127.0.0.x --name Display_Serial [--setup] [--setup-address 127.0.0.y]\n" +
            "  [--app-address 127.0.0.1] [--discovery-address 127.0.0.z] [--port 7777] [--id 12hex] [--model 0903]\n" +
            "  [--firmware 350] [--update-version 351] [--ssid HomeNet] [--networks \"SSID|caps|password;...\"]\n" +
            "  [--volume 25] [--colour 1003] [--battery 80] [--rssi -45] [--sources 7] [--capabilities http,https] [--api-url URL] [--spotify \"title\"]\n" +
            "env: RALDALIA_SETUP_ADDRESS (setup address), RALDALIA_DISCOVERY_ADDRESS (discovery address),\n" +
            "  RALDALIA_API_URL (the cloud the speaker gets a playable's tracks from; default https://api.teltetec.com, fetched only on loopback).\n" +
            "Every address must be in 127.0.0.0/8; the serial (text after the last '_') needs at least 4 characters.";

        /// <summary>
        /// Reads the arguments; throws ArgumentException with a readable message on any bad value.
        /// </summary>
        public static SpeakerOptions Parse(string[] args)
        {
            var o = new SpeakerOptions();
            int? update = null;
            for (int i = 0; i < args.Length; i++)
            {
                string Next() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");
                int NextInt() => int.TryParse(Next(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : throw new ArgumentException($"{args[i - 1]} needs a number");
                switch (args[i])
                {
                    case "--address": o.Address = Loopback(Next(), "--address"); break;
                    case "--setup-address": o.SetupAddress = Loopback(Next(), "--setup-address"); break;
                    case "--app-address": o.AppAddress = Loopback(Next(), "--app-address"); break;
                    case "--discovery-address": o.DiscoveryAddress = Loopback(Next(), "--discovery-address"); break;
                    case "--setup": o.Setup = true; break;
                    case "--name": o.Name = Next().Trim(); break;
                    case "--id": o.Id = Next().Trim().ToLowerInvariant(); break;
                    case "--port": o.Port = NextInt(); break;
                    case "--model": o.Model = Next(); break;
                    case "--firmware": o.Firmware = NextInt(); break;
                    case "--update-version": update = NextInt(); break;
                    case "--ssid": o.Ssid = Next(); break;
                    case "--networks": o.Networks = ParseNetworks(Next()); break;
                    case "--volume": o.Volume = Math.Clamp(NextInt(), 0, 100); break;
                    case "--colour": o.Colour = Next(); break;
                    case "--battery": o.Battery = Math.Clamp(NextInt(), 0, 100); break;
                    case "--rssi": o.Rssi = NextInt(); break;
                    case "--sources": o.SourceFlags = NextInt() & 0xFF; break;
                    case "--spotify": o.Spotify = Next(); break;
                    case "--capabilities": o.Capabilities = Next().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries).ToList(); break;
                    case "--api-url": o.ApiUrl = Next().Trim(); break;
                    default: throw new ArgumentException($"unknown argument {args[i]}");
                }
            }

            if (o.Address == null || string.IsNullOrEmpty(o.Name))
            {
                throw new ArgumentException("--address and --name are required");
            }

            var cut = o.Name.LastIndexOf('_');
            if (cut <= 0 || o.Name.Length - cut - 1 < 4)
            {
                throw new ArgumentException("--name must be Display_Serial with a serial of at least 4 characters (e.g. Kitchen_0903123)");
            }

            o.SetupAddress ??= FromEnvironment("RALDALIA_SETUP_ADDRESS");
            o.DiscoveryAddress ??= FromEnvironment("RALDALIA_DISCOVERY_ADDRESS");
            o.ApiUrl ??= Environment.GetEnvironmentVariable("RALDALIA_API_URL") ?? "https://api.teltetec.com";
            if (o.Setup && o.SetupAddress == null)
            {
                throw new ArgumentException("--setup needs --setup-address or RALDALIA_SETUP_ADDRESS (a loopback address; 192.168.6.1 is never used here)");
            }

            if (o.SetupAddress != null && o.SetupAddress.Equals(o.Address))
            {
                throw new ArgumentException("the setup address must differ from --address");
            }

            if (o.Id == null)
            {
                // FNV-1a of the name: the same name gives the same id, also across setup and restarts.
                uint hash = 2166136261;
                foreach (var c in o.Name)
                {
                    hash = (hash ^ c) * 16777619;
                }

                o.Id = $"2c4d79{hash & 0xFFFFFF:x6}";
            }
            else if (o.Id.Length != 12 || !o.Id.All(Uri.IsHexDigit))
            {
                throw new ArgumentException("--id must be 12 hex characters");
            }

            o.Model ??= o.Name.Substring(cut + 1, 4);
            o.UpdateVersion = update ?? o.Firmware + 1;
            return o;
        }

        private static IPAddress FromEnvironment(string name)
        {
            var value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrWhiteSpace(value) ? null : Loopback(value.Trim(), name);
        }

        /// <summary>
        /// Accepts only a literal IPv4 address inside 127.0.0.0/8.
        /// </summary>
        public static IPAddress Loopback(string text, string what)
        {
            if (IPAddress.TryParse(text, out var address) && address.AddressFamily == AddressFamily.InterNetwork && IPAddress.IsLoopback(address))
            {
                return address;
            }

            throw new ArgumentException($"{what} '{text}' is not an IPv4 loopback address (127.0.0.0/8); this stand-in never leaves the machine");
        }

        private static List<WifiNetwork> ParseNetworks(string text)
        {
            return text.Split(';', StringSplitOptions.RemoveEmptyEntries).Select(entry =>
            {
                var parts = entry.Split('|');
                return new WifiNetwork(parts[0].Trim(), parts.Length > 1 ? parts[1].Trim() : "[ESS]", parts.Length > 2 ? parts[2] : null);
            }).ToList();
        }
    }

    /// <summary>
    /// Entry point: parses the options, runs one speaker until SIGINT/SIGTERM, then says byebye.
    /// </summary>
    internal static class Program
    {
        private static async Task<int> Main(string[] args)
        {
            SpeakerOptions options;
            try
            {
                options = SpeakerOptions.Parse(args);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine($"Speaker: {e.Message}");
                Console.Error.WriteLine(SpeakerOptions.Usage);
                return 2;
            }

            using var stop = new CancellationTokenSource();
            using var sigInt = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Cancel(); });
            using var sigTerm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Cancel(); });
            try
            {
                await new SpeakerDevice(options).RunAsync(stop.Token);
                return 0;
            }
            catch (SocketException e)
            {
                Console.Error.WriteLine($"Speaker: cannot use the socket: {e.Message}");
                return 1;
            }
        }
    }
}
