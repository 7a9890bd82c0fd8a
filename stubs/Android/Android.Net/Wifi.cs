// Plain stand-in for Android's Android.Net.Wifi (Wi-Fi manager, scans, saved networks) (the Android host cannot run here).
//
// The networks in range come from the environment, re-read at every scan:
//   RALDALIA_WIFI_NETWORKS = "SSID:SECURITY:LEVEL[:BSSID];..."   e.g. "Home:WPA2:-50;Cafe:OPEN:-70;Kitchen_0903123:OPEN:-40:2C:4D:79:00:00:01"
//     SECURITY is OPEN, WEP, WPA, WPA2 or WPA/WPA2; LEVEL is the signal in dBm (default -60); BSSID (the rest of the entry,
//     colons allowed) defaults to a made-up 02:00:00:xx:xx:xx address derived from the SSID.
//   RALDALIA_WIFI_CURRENT = "SSID" — the network the device is joined to at start (saved as network id 1).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Net.Wifi
{
    /// <summary>The Wi-Fi service: scans the networks given in RALDALIA_WIFI_NETWORKS, keeps saved networks and the current connection.</summary>
    public class WifiManager : Java.Lang.Object
    {
        /// <summary>Broadcast action sent when a scan completes.</summary>
        public const string ScanResultsAvailableAction = "android.net.wifi.SCAN_RESULTS";
        private const int LoopbackAddress = 0x0100007F;

        internal static readonly WifiManager Instance = new WifiManager();
        private static readonly Stopwatch _boot = Stopwatch.StartNew();
        private readonly object _lock = new object();
        private readonly List<WifiConfiguration> _configured = new List<WifiConfiguration>();
        private List<ScanResult> _scanResults = new List<ScanResult>();
        private int _nextId = 1;
        private int _currentId = -1;

        private WifiManager()
        {
            var current = Environment.GetEnvironmentVariable("RALDALIA_WIFI_CURRENT");
            if (!string.IsNullOrEmpty(current))
            {
                _currentId = AddNetwork(new WifiConfiguration { Ssid = $"\"{current}\"" });
            }
        }

        /// <summary>Copies of the saved networks.</summary>
        public IList<WifiConfiguration> ConfiguredNetworks { get { lock (_lock) { return _configured.Select(c => c.Copy()).ToList(); } } }

        /// <summary>The results of the latest scan.</summary>
        public IList<ScanResult> ScanResults { get { lock (_lock) { return _scanResults.ToList(); } } }

        /// <summary>The current connection (network id -1 and address 0 when not connected).</summary>
        public WifiInfo ConnectionInfo
        {
            get
            {
                lock (_lock)
                {
                    var config = _configured.FirstOrDefault(c => c.NetworkId == _currentId);
                    if (config == null)
                    {
                        return new WifiInfo(-1, 0, "<unknown ssid>", "02:00:00:00:00:00");
                    }
                    string ssid = config.Ssid.Trim('"');
                    var seen = InRange().FirstOrDefault(r => r.Ssid == ssid);
                    return new WifiInfo(config.NetworkId, LoopbackAddress, config.Ssid, seen?.Bssid ?? MadeUpBssid(ssid));
                }
            }
        }

        /// <summary>Saves a new network; returns its id, or -1 when it has no SSID.</summary>
        public int AddNetwork(WifiConfiguration config)
        {
            if (string.IsNullOrEmpty(config?.Ssid))
            {
                return -1;
            }
            lock (_lock)
            {
                var copy = config.Copy();
                copy.NetworkId = _nextId++;
                _configured.Add(copy);
                return copy.NetworkId;
            }
        }

        /// <summary>Persists saved networks (they live for the process here).</summary>
        public bool SaveConfiguration() => true;

        /// <summary>Updates a saved network; returns its id, or -1 when unknown.</summary>
        public int UpdateNetwork(WifiConfiguration config)
        {
            lock (_lock)
            {
                int index = _configured.FindIndex(c => c.NetworkId == config.NetworkId);
                if (index < 0)
                {
                    return -1;
                }
                _configured[index] = config.Copy();
                return config.NetworkId;
            }
        }

        /// <summary>Forgets a saved network, disconnecting from it if current.</summary>
        public bool RemoveNetwork(int netId)
        {
            lock (_lock)
            {
                if (_currentId == netId)
                {
                    _currentId = -1;
                }
                return _configured.RemoveAll(c => c.NetworkId == netId) > 0;
            }
        }

        /// <summary>Disables a saved network so it is not joined automatically.</summary>
        public bool DisableNetwork(int netId) => SetEnabled(netId, false);

        /// <summary>Enables a saved network; with attemptConnect, joins it when it is in range.</summary>
        public bool EnableNetwork(int netId, bool attemptConnect)
        {
            if (!SetEnabled(netId, true))
            {
                return false;
            }
            if (attemptConnect)
            {
                lock (_lock)
                {
                    if (IsInRange(_configured.First(c => c.NetworkId == netId)))
                    {
                        _currentId = netId;
                    }
                }
            }
            return true;
        }

        /// <summary>Drops the current connection.</summary>
        public bool Disconnect()
        {
            lock (_lock) { _currentId = -1; }
            return true;
        }

        /// <summary>When not connected, joins the highest-priority enabled saved network in range.</summary>
        public bool Reconnect()
        {
            lock (_lock)
            {
                if (_currentId == -1)
                {
                    var best = _configured.Where(c => c.Enabled && IsInRange(c)).OrderByDescending(c => c.Priority).FirstOrDefault();
                    _currentId = best?.NetworkId ?? -1;
                }
            }
            return true;
        }

        /// <summary>Scans (reads RALDALIA_WIFI_NETWORKS) and broadcasts <see cref="ScanResultsAvailableAction"/>.</summary>
        public bool StartScan()
        {
            var results = InRange();
            lock (_lock) { _scanResults = results; }
            Application.Context.SendBroadcast(new Intent(ScanResultsAvailableAction));
            return true;
        }

        private bool SetEnabled(int netId, bool enabled)
        {
            lock (_lock)
            {
                var config = _configured.FirstOrDefault(c => c.NetworkId == netId);
                if (config != null)
                {
                    config.Enabled = enabled;
                }
                return config != null;
            }
        }

        private static bool IsInRange(WifiConfiguration config) => InRange().Any(r => r.Ssid == config.Ssid.Trim('"'));

        private static List<ScanResult> InRange()
        {
            long timestamp = _boot.ElapsedTicks * 1000000 / Stopwatch.Frequency;
            var results = new List<ScanResult>();
            foreach (var entry in (Environment.GetEnvironmentVariable("RALDALIA_WIFI_NETWORKS") ?? string.Empty).Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = entry.Split(':');
                string security = parts.Length > 1 ? parts[1].Trim().ToUpperInvariant() : "OPEN";
                string capabilities = security == "WPA2" ? "[WPA2-PSK-CCMP][ESS]" : security == "WPA" ? "[WPA-PSK-TKIP][ESS]"
                    : security == "WPA/WPA2" ? "[WPA-PSK-CCMP][WPA2-PSK-CCMP][ESS]" : security == "WEP" ? "[WEP][ESS]" : "[ESS]";
                results.Add(new ScanResult
                {
                    Ssid = parts[0].Trim(),
                    Capabilities = capabilities,
                    Level = parts.Length > 2 && int.TryParse(parts[2], out var level) ? level : -60,
                    Bssid = parts.Length > 3 ? string.Join(":", parts.Skip(3)).Trim() : MadeUpBssid(parts[0].Trim()),
                    Timestamp = timestamp,
                });
            }
            return results;
        }

        private static string MadeUpBssid(string ssid)
        {
            int hash = ssid.Aggregate(17, (h, c) => h * 31 + c);
            return $"02:00:00:{(hash >> 16) & 0xff:X2}:{(hash >> 8) & 0xff:X2}:{hash & 0xff:X2}";
        }
    }

    /// <summary>A saved network.</summary>
    public class WifiConfiguration : Java.Lang.Object
    {
        /// <summary>The SSID, in double quotes for plain names.</summary>
        public string Ssid { get; set; }
        /// <summary>Priority among saved networks.</summary>
        public int Priority { get; set; }
        /// <summary>WPA passphrase, in double quotes.</summary>
        public string PreSharedKey { get; set; }
        /// <summary>Id given by AddNetwork (-1 before).</summary>
        public int NetworkId { get; set; } = -1;
        /// <summary>Default WEP key index.</summary>
        public int WepTxKeyIndex { get; set; }
        /// <summary>Whether the network may be joined automatically.</summary>
        public bool Enabled { get; set; } = true;
        /// <summary>Allowed authentication algorithms.</summary>
        public Java.Util.BitSet AllowedAuthAlgorithms { get; private set; } = new Java.Util.BitSet();
        /// <summary>Allowed group ciphers.</summary>
        public Java.Util.BitSet AllowedGroupCiphers { get; private set; } = new Java.Util.BitSet();
        /// <summary>Allowed pairwise ciphers.</summary>
        public Java.Util.BitSet AllowedPairwiseCiphers { get; private set; } = new Java.Util.BitSet();
        /// <summary>Allowed protocols.</summary>
        public Java.Util.BitSet AllowedProtocols { get; private set; } = new Java.Util.BitSet();
        /// <summary>Allowed key management schemes.</summary>
        public Java.Util.BitSet AllowedKeyManagement { get; private set; } = new Java.Util.BitSet();

        internal WifiConfiguration Copy() => (WifiConfiguration)MemberwiseClone();
    }

    /// <summary>One network seen by a scan.</summary>
    public class ScanResult : Java.Lang.Object
    {
        /// <summary>Network name.</summary>
        public string Ssid { get; set; }
        /// <summary>Access point address.</summary>
        public string Bssid { get; set; }
        /// <summary>Signal level in dBm.</summary>
        public int Level { get; set; }
        /// <summary>Security, e.g. "[WPA2-PSK-CCMP][ESS]".</summary>
        public string Capabilities { get; set; }
        /// <summary>Microseconds since boot when this result was seen.</summary>
        public long Timestamp { get; set; }

        /// <inheritdoc/>
        public override string ToString() => $"SSID: {Ssid}, BSSID: {Bssid}, capabilities: {Capabilities}, level: {Level}, timestamp: {Timestamp}";
    }

    /// <summary>The current connection.</summary>
    public class WifiInfo : Java.Lang.Object
    {
        internal WifiInfo(int networkId, int ipAddress, string ssid, string bssid)
        {
            NetworkId = networkId;
            IpAddress = ipAddress;
            SSID = ssid;
            BSSID = bssid;
        }

        /// <summary>Saved-network id, -1 when not connected.</summary>
        public int NetworkId { get; }
        /// <summary>IPv4 address (little-endian int), 0 when not connected.</summary>
        public int IpAddress { get; }
        /// <summary>Network name in double quotes, or "&lt;unknown ssid&gt;".</summary>
        public string SSID { get; }
        /// <summary>Access point address.</summary>
        public string BSSID { get; }
    }
}
