/*
 * Drives device setup through its steps: pick a device, discover devices, push Wi-Fi details,
 * configure AirPlay, then stop or cancel. CurrentState uses the State type nested in
 * AudioDeviceSetupWorkflow, and ConfigurationComplete reports a bool outcome.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;

namespace Teltetec.Core.Domain.DeltaModule.Model
{
	public interface IAudioDeviceSetupWorkflow
	{
		event EventHandler<bool> ConfigurationComplete;

		WifiPoint SelectedWifi { get; set; }

		AudioDevice SelectedDevice { get; }

		AudioDeviceSetupWorkflow.State CurrentState { get; }

		void DeviceSelected(AudioDevice device);
		void DiscoverAudioDevices();
		Task<bool> UpdateAudioDeviceWifi(WifiPoint wifiPoint);
		void ConfigureAirplay();
		void StopDiscovery();
		void Cancel();
	}
}
