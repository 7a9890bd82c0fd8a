/*
 * Wi-Fi discovery and setup on the phone. It finds devices and Wi-Fi networks and reports them
 * through events, connects to either, and checks for and resolves phone settings that block setup.
 */
using System;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Services
{
    public interface IWifiDiscoveryService
    {
        event EventHandler<AudioDevice> NewDeviceDiscovered;
        event EventHandler<WifiPoint> NewWifiDiscovered;
        event EventHandler<bool> ConfigurationComplete;

        WifiPoint CurrentWifiPoint { get; }

        List<WifiPoint> WifiPoints { get; }

        void ConfigureAirplay(string name);
        /// <summary>
        /// Connection calls return an int rather than a bool.
        /// </summary>
        int ConnectToAudioDevice(string name);
        int ConnectToWifi(WifiPoint wifiPoint);
        void ForgetNetwork(WifiPoint wifiPoint);
        Task<bool> CanConnect(WifiPoint wifiPoint);
        void Discover();
        void StopDiscovery();
        /// <summary>
        /// The smart network switch check runs only when asked for; CanResolveProblem tells whether
        /// ResolveProblem can act on the result.
        /// </summary>
        ConfigurationProblem CheckForProblems(bool includeSmartNetworkSwitchCheck = false);
        bool CanResolveProblem(ConfigurationProblem problem);
        void ResolveProblem(ConfigurationProblem problem);
    }
}
