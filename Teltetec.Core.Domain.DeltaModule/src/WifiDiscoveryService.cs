/*
 * Scans for Wi-Fi networks on Android and sorts each scan result into an audio-device access
 * point, when its BSSID passes the device filter, or an ordinary network for the WifiPoints list,
 * raising events on the main thread. As a broadcast receiver it gets scan-complete broadcasts;
 * OnReceive hands them either to discovery handling or, while a CanConnect call is waiting, to the
 * check for one named network, and both rescan until they finish. The static active instance id
 * lets only the instance that last called Discover act on broadcasts. It also connects to or
 * forgets networks and reports airplane mode or poor-network avoidance settings.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net.Wifi;
using Android.Runtime;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;
using Teltetec.Core.Domain.DeltaModule.Services;
using Teltetec.Core.Infrastructure.CoreTypes;
using Teltetec.Core.Infrastructure.Logging;
using Java.Lang;
using Math = System.Math;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.OS;
using MvvmCross.Platform;
using MvvmCross.Platform.Core;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
    [BroadcastReceiver(Enabled = true)]
    [IntentFilter(new[] { WifiManager.ScanResultsAvailableAction })]
    public class WifiDiscoveryService : BroadcastReceiver, IWifiDiscoveryService
    {
        private List<Configuration.WifiPoint> _wifiPoints = new List<Configuration.WifiPoint>();
        // Static, so all instances share it: an instance created by the system through the
        // parameterless constructor has its own _instanceId and ignores broadcasts unless it
        // called Discover itself. CanConnect does not set it, so its scans are handled only by the
        // instance that made the latest Discover call.
        private static Guid _activeInstanceId;
        private Guid _instanceId = Guid.NewGuid();
        private readonly IAudioDeviceFilter _deviceFilter;
        // StopDiscovery clears this flag, which ends the rescan loops in CheckResults and
        // CheckCanConnect.
        private bool _discoveryInProgress;
        // A non-null value switches OnReceive into CanConnect mode; Discover and StopDiscovery
        // reset it to null.
        private TaskCompletionSource<bool> _canConnectTcs;

        public WifiDiscoveryService() { }

        public WifiDiscoveryService(IAudioDeviceFilter deviceFilter)
        {
            _deviceFilter = deviceFilter;
        }

        public event EventHandler<AudioDevice> NewDeviceDiscovered;
        public event EventHandler<Configuration.WifiPoint> NewWifiDiscovered;
        public event EventHandler<bool> ConfigurationComplete;

        public Configuration.WifiPoint CurrentWifiPoint => GetCurrentWifiPoint();
        public List<Configuration.WifiPoint> WifiPoints => _wifiPoints;

        // Without a filter passed to the constructor, the filter is resolved from the MvvmCross
        // container on each use.
        private IAudioDeviceFilter DeviceFilter => _deviceFilter ?? Mvx.Resolve<IAudioDeviceFilter>();

        public void Discover()
        {
            Logger.Debug("WifiDiscoveryService Discover()");

            _activeInstanceId = _instanceId;
            _discoveryInProgress = true;
            // Clearing it makes later broadcasts go to CheckResults rather than CheckCanConnect.
            _canConnectTcs = null;

            StartScan();
        }

        public void StopDiscovery()
        {
            Logger.Debug("WifiDiscoveryService StopDiscovery()");

            _discoveryInProgress = false;
            _canConnectTcs = null;
            // Android throws IllegalArgumentException when unregistering a receiver that is not
            // registered, so a second StopDiscovery, or one without a prior scan, only logs a
            // warning.
            try
            {
                Application.Context.UnregisterReceiver(this);
            }
            catch (IllegalArgumentException)
            {
                Logger.Warning("AndroidWifiDiscoveryService.StopDiscovery: receiver not registered, ignoring unregister request");
            }
        }

        public int ConnectToAudioDevice(string audioDeviceName)
        {
            // A WifiPoint built from the name alone goes through the same add-or-update and
            // connect path as any other network.
            var wifiPoint = new Configuration.WifiPoint(audioDeviceName);
            return ConnectToWifi(wifiPoint);
        }

        public int ConnectToWifi(Configuration.WifiPoint wifiPoint)
        {
            Logger.Debug($"Connecting to wifi: {wifiPoint.Name}");

            int networkId = -1;
            
            int highestPriority = 0;
            if (_wifiManager == null)
            {
                _wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            }
            var configuredNetworks = _wifiManager.ConfiguredNetworks;

            var configuredNetworkCount = configuredNetworks == null ? "null" : configuredNetworks.Count.ToString();
            Logger.Debug($"Configured networks: {configuredNetworkCount}");
            if (configuredNetworks != null)
            {
                // When several configurations match, the last one wins; the highest priority is
                // taken over every configured network, matching or not.
                foreach (var network in configuredNetworks)
                {
                    if (SsidMatches(network.Ssid, wifiPoint.Name))
                    {
                        networkId = network.NetworkId;
                    }
                    highestPriority = Math.Max(network.Priority, highestPriority);
                }
            }

            // One above the highest, so priorities 3 and 7 give 8, and no configured networks give
            // 1.
            highestPriority++;

            if (networkId == -1)
            {
                Logger.Debug($"Wifi {wifiPoint.Name} not found, adding new configuration (priority {highestPriority})");
                var conf = new Android.Net.Wifi.WifiConfiguration();

                // Android expects the SSID and pre-shared key wrapped in double quotes, so Home is
                // stored as "Home"; SsidMatches strips these quotes when comparing.
                conf.Ssid = $"\"{wifiPoint.Name}\"";
                conf.Priority = highestPriority;

                if (!string.IsNullOrWhiteSpace(wifiPoint.Password))
                {
                    conf.PreSharedKey = $"\"{wifiPoint.Password}\"";
                }
                else
                {
                    // With no password, the allowed algorithm, cipher, protocol and key-management
                    // sets are emptied and only key-management bit 0 is set.
                    conf.AllowedAuthAlgorithms.Clear();
                    conf.AllowedGroupCiphers.Clear();
                    conf.AllowedPairwiseCiphers.Clear();
                    conf.AllowedProtocols.Clear();
                    conf.AllowedKeyManagement.Clear();
                    conf.WepTxKeyIndex = 0;
                    conf.AllowedKeyManagement.Set(0);
                }

                conf.Priority = 1;
                // AddNetwork returns -1 when Android rejects the configuration, which the check
                // below turns into an early return.
                networkId = _wifiManager.AddNetwork(conf);
                _wifiManager.SaveConfiguration();
            }
            else
            {
                Logger.Debug($"Wifi {wifiPoint.Name} exists, updating priority to {highestPriority}");

                // The list is read again from WifiManager; First throws if the network has
                // vanished since the loop above.
                var config = _wifiManager.ConfiguredNetworks.First(w => w.NetworkId == networkId);
                config.Priority = highestPriority;
                _wifiManager.UpdateNetwork(config);
            }

            // Connect
            if (networkId == -1)
            {
                Logger.Debug($"Unable to add wifi connection for {wifiPoint.Name}");
                return networkId;
            }

            Logger.Debug($"Disconnecting current wifi to switch to wifi: {wifiPoint.Name} {networkId}");
            // The current network is disabled and dropped, then the target is enabled with its
            // second argument true, which disables the other configured networks so only the
            // target is left to join.
            var current = _wifiManager.ConnectionInfo.NetworkId;
            _wifiManager.DisableNetwork(current);
            _wifiManager.Disconnect();
            _wifiManager.EnableNetwork(networkId, true);

            _wifiManager.Reconnect();
            
            // Polls up to 20 times at 500 ms, blocking the calling thread for at most about 10
            // seconds, until the target is the current network and has an IP address; networkId is
            // returned even when the wait runs out.
            int checkCount = 0;
            while (checkCount++<20 && (_wifiManager.ConnectionInfo.NetworkId != networkId || _wifiManager.ConnectionInfo.IpAddress==0))
            {
                Task.Delay(500).Wait();
            }
            Logger.Debug($"_wifiManager connected {_wifiManager.ConnectionInfo?.NetworkId} {_wifiManager.ConnectionInfo?.SSID}");

            return networkId;
        }

        public void ForgetNetwork(Configuration.WifiPoint wifiPoint)
        {
            // Nothing is removed until some other call has obtained _wifiManager; only the first
            // configuration whose SSID matches is removed.
            if (_wifiManager == null)
            {
                return;
            }

            Logger.Debug($"Forgetting network: {wifiPoint.Name}");
            var configuredNetworks = _wifiManager.ConfiguredNetworks;
            var config = configuredNetworks?.FirstOrDefault(w => SsidMatches(w.Ssid, wifiPoint.Name));
            int networkId = config?.NetworkId ?? -1;

            if (networkId != -1)
            {
                _wifiManager.RemoveNetwork(networkId);
            }
        }

        private WifiManager _wifiManager;

        public override void OnReceive(Context context, Intent intent)
        {
            if (_instanceId != _activeInstanceId)
            {
                return;
            }

            Logger.Debug($"OnReceive {_instanceId} canconnect={_canConnectTcs != null}");
            if (_canConnectTcs != null)
            {
                // Processing runs on a thread-pool task so the broadcast callback returns at once.
                Task.Run(CheckCanConnect);
            }
            else
            {
                Task.Run(CheckResults);
            }
        }

        public void ConfigureAirplay(string name)
        {
           
        }

        private Configuration.WifiPoint _canConnectWifi;
        private int _canConnectRetry;
        private long _canConnectTimestamp;

        public Task<bool> CanConnect(Configuration.WifiPoint wifiPoint)
        {
            // Resets the retry count and the timestamp baseline for a new check; CheckCanConnect
            // later completes the returned task with true or false.
            _canConnectRetry = 0;
            _canConnectWifi = wifiPoint;
            _canConnectTcs = new TaskCompletionSource<bool>();
            _canConnectTimestamp = 0;
            _discoveryInProgress = true;
            StartScan();

            return _canConnectTcs.Task;
        }

        public ConfigurationProblem CheckForProblems(bool includeSmartNetworkSwitchCheck = false)
        {
            var problem = ConfigurationProblem.None;

            // Airplane mode is tested last and overwrites the earlier result, so when both apply
            // only AirplaneMode is reported.
            if (includeSmartNetworkSwitchCheck && IsAutoSwitchEnabled())
            {
                problem = ConfigurationProblem.AvoidPoorNetworks;
            }

            if (IsAirplaneModeEnabled())
            {
                problem = ConfigurationProblem.AirplaneMode;
            }

            return problem;
        }

        public bool CanResolveProblem(ConfigurationProblem problem)
        {
            // A problem counts as resolvable only when some installed activity answers the
            // matching settings intent.
            switch (problem)
            {
                case ConfigurationProblem.AirplaneMode:
                    return CreateSettingsIntent(Android.Provider.Settings.ActionAirplaneModeSettings) != null;

                case ConfigurationProblem.AvoidPoorNetworks:
                    return CreateSettingsIntent(Android.Provider.Settings.ActionWifiSettings) != null;

                default:
                    return false;
            }
        }

        public void ResolveProblem(ConfigurationProblem problem)
        {
            switch (problem)
            {
                case ConfigurationProblem.AirplaneMode:
                {
                    var intent = CreateSettingsIntent(Android.Provider.Settings.ActionAirplaneModeSettings);
                    if (intent != null)
                    {
                        Application.Context.StartActivity(intent);
                    }

                    break;
                }
                    
                case ConfigurationProblem.AvoidPoorNetworks:
                    {
                        var intent = CreateSettingsIntent(Android.Provider.Settings.ActionWifiSettings);
                        if (intent != null)
                        {
                            Application.Context.StartActivity(intent);
                        }

                        break;
                    }

            }
        }

        private void StartScan()
        {
            // Each scan registers this receiver and empties _wifiPoints, so the list and
            // NewWifiDiscovered events start fresh for every Discover or CanConnect.
            _wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            Application.Context.RegisterReceiver(this, new IntentFilter(Android.Net.Wifi.WifiManager.ScanResultsAvailableAction));
            _wifiPoints.Clear();
            _wifiManager.StartScan();
        }
        
        private Android.Content.Intent CreateSettingsIntent(string intent)
        {
            Android.Content.Intent intentSettings = new Android.Content.Intent(intent);
            // NewTask is needed to start an activity from the application context rather than from
            // an activity.
            intentSettings.AddFlags(ActivityFlags.NewTask);

            // Null is returned when no activity handles the action, which callers use to skip
            // StartActivity.
            if (Application.Context.PackageManager.ResolveActivity(intentSettings, PackageInfoFlags.MatchDefaultOnly) == null)
            {
                return null;
            }

            return intentSettings;
        }

        private Configuration.WifiPoint GetCurrentWifiPoint()
        {
            if (_wifiManager == null)
            {
                _wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            }
            // NetworkId -1 means no network is connected, so no WifiPoint is built.
            if (_wifiManager?.ConnectionInfo?.NetworkId == -1)
            {
                return null;
            }
           
            // The SSID comes wrapped in quotes and is trimmed to the bare name;
            // IsDeviceAccessPoint is true when the BSSID passes the filter's prefix check.
            var wifiPoint = new Configuration.WifiPoint(_wifiManager?.ConnectionInfo.SSID.Trim('"'))
            {
                IsDeviceAccessPoint = DeviceFilter.Check(_wifiManager?.ConnectionInfo.BSSID)
                
            };

            return wifiPoint;
        }

        private async Task CheckResults()
        {
            if (!_discoveryInProgress)
            {
                return;
            }
            
            if(_wifiManager == null)
            {
                _wifiManager = (WifiManager)Application.Context.GetSystemService(Context.WifiService);
            }
            var foundDevice = false;
            // Distinct drops repeated entries, and a null ScanResults becomes an empty list, so
            // the loop and the rescan still run.
            var networks = _wifiManager.ScanResults?.Distinct().ToList() ?? new List<ScanResult>();
            foreach (var wifiNetwork in networks)
            {
                Logger.Debug($"Found wifi: {wifiNetwork}");

                if (DeviceFilter.Check(wifiNetwork.Bssid))
                {
                    // Events go through the MvvmCross main-thread dispatcher because this runs on
                    // a thread-pool task; the SSID is passed as both of the first two AudioDevice
                    // arguments.
                    Mvx.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() => NewDeviceDiscovered?.Invoke(this, new AudioDevice(wifiNetwork.Ssid, wifiNetwork.Ssid, string.Empty, 0)));
                    foundDevice = true;
                }
                else
                {
                    var wifiPoint = new Configuration.WifiPoint(wifiNetwork.Ssid);
                    wifiPoint.SignalStrength = wifiNetwork.Level;
                    wifiPoint.ParseCapabilities(wifiNetwork.Capabilities);

                    // Networks with an empty name are logged and left out of the list.
                    if (string.IsNullOrEmpty(wifiPoint.Name))
                    {
                        Logger.Warning($"Wifi point {wifiNetwork} has no name, not adding to list");
                        continue;
                    }

                    // Contains uses WifiPoint's Equals, so a network already listed in this cycle
                    // raises no second event.
                    if (!_wifiPoints.Contains(wifiPoint))
                    {
                        _wifiPoints.Add(wifiPoint);
                        Mvx.Resolve<IMvxMainThreadDispatcher>().RequestMainThreadAction(() => NewWifiDiscovered?.Invoke(this, wifiPoint));
                    }
                }
            }

            // Rescans every 2.5 seconds until a scan shows a device access point or discovery
            // stops; the next broadcast comes back through OnReceive.
            if (!foundDevice && _discoveryInProgress)
            {
                await Task.Delay(2500);
                _wifiManager.StartScan();
            }
        }

        private async Task CheckCanConnect()
        {
            if (_wifiManager != null)
            {
                var networks = _wifiManager.ScanResults?.Distinct().ToList() ?? new List<ScanResult>();

                // Matched by exact, case-sensitive SSID.
                var connectWifi = networks.FirstOrDefault(w => w.Ssid == _canConnectWifi.Name);

                if (connectWifi != null)
                {
                    Logger.Debug($"Wifi network {_canConnectWifi.Name} last seen at {connectWifi.Timestamp} _canConnectTimestamp={_canConnectTimestamp}");
                    // The first sighting only sets the baseline; success needs a later scan
                    // reporting a newer timestamp. Example: the first broadcast sees 1000, which
                    // becomes the baseline and falls through to a rescan; a next scan at 1500
                    // completes with true.
                    if(_canConnectTimestamp == 0)
                    {
                        _canConnectTimestamp = connectWifi.Timestamp;
                    }

                    if (connectWifi.Timestamp > _canConnectTimestamp)
                    {
                        _canConnectTcs.TrySetResult(true);
                        StopDiscovery();
                        return;
                    }
                }

                if (_discoveryInProgress)
                {
                    // Retries while the count before incrementing is 0, 1 or 2, giving three
                    // rescans, and the fourth miss completes with false; a found network whose
                    // timestamp has not advanced also uses up a retry.
                    if (_canConnectRetry++ < 3)
                    {
                        Logger.Debug($"WiFi network {_canConnectWifi.Name} not found, rescanning...");
                        await Task.Delay(2500);
                        _wifiManager.StartScan();
                    }
                    else
                    {
                        Logger.Debug($"WiFi network {_canConnectWifi.Name} not found after three retries");
                        _canConnectTcs.TrySetResult(false);
                        StopDiscovery();
                    }
                }
            }
        }


        // Reads the poor-network-avoidance setting from Settings.Global on API 17 and above or
        // Settings.Secure on API 15 and 16, with -1 meaning unset; below API 15 the result is
        // false.
        private bool IsAutoSwitchEnabled()
        {
            ContentResolver resolver = Application.Context.ContentResolver;
            int enabled;

            if ((int)Build.VERSION.SdkInt >= 17)
            {
                enabled = Android.Provider.Settings.Global.GetInt(
                           resolver, "wifi_watchdog_poor_network_test_enabled", -1);
            }
#pragma warning disable 618
            else if ((int)Build.VERSION.SdkInt >= 15)
            {
                enabled = Android.Provider.Settings.Secure.GetInt(
                           resolver, "wifi_watchdog_poor_network_test_enabled", -1);
            }
#pragma warning restore 618
            else
            {
                return false;
            }

            // A stored value decides it: 1 means enabled, any other stored value means disabled.
            if (enabled != -1)
            {
                return enabled == 1;
            }

            if ((int)Build.VERSION.SdkInt >= 17)
            {
                try
                {
                    // When unset on API 17 and above, the platform default is read from a static
                    // field of the platform class by reflection; any failure to find or read it
                    // gives false.
                    Java.Lang.Reflect.Field f =
                        Java.Lang.Class.ForName("android.net.wifi.WifiWatchdogStateMachine")
                            .GetField("DEFAULT_POOR_NETWORK_AVOIDANCE_ENABLED");
                    if (!f.Accessible)
                    {
                        f.Accessible = true;
                    }

                    return f.GetBoolean(null) /* static field, so null is OK */;
                }
                catch (Java.Lang.IllegalAccessException)
                {
                    return false;
                }
                catch (Java.Lang.NoSuchFieldException)
                {
                    return false;
                }
                catch (Java.Lang.ClassNotFoundException)
                {
                    return false;
                }
                catch (Java.Lang.IllegalArgumentException)
                {
                    return false;
                }
            }

            // Only API 15 and 16 with no stored value reach here, and that case counts as enabled.
            return true;
        }

        private bool IsAirplaneModeEnabled()
        {
            ContentResolver resolver = Application.Context.ContentResolver;
            int airplaneModeSettings = -1;

            // The airplane_mode_on key lives in Settings.Global from API 17 and in Settings.System
            // before it; a missing key gives -1 and so false.
            if ((int)Build.VERSION.SdkInt >= 17)
            {
                airplaneModeSettings = Android.Provider.Settings.Global.GetInt(
                           resolver, "airplane_mode_on", -1);
            }
            else
            {
                airplaneModeSettings = Android.Provider.Settings.System.GetInt(
                           resolver, "airplane_mode_on", -1);
            }

            return (airplaneModeSettings == 1);
        }

        private bool SsidMatches(string ssid, string expected)
        {
            // Configured SSIDs are stored in quotes, as ConnectToWifi writes them, so the quotes
            // are removed before an exact, case-sensitive comparison.
            return ssid.Replace("\"", string.Empty) == expected;
        }

    }
}
