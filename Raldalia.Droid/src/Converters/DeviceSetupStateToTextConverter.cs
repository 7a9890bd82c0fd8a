/*
 * Turns each setup workflow state into a fixed English status line for a bound text view. The
 * strings are literals in code rather than Android string resources, so they are not localised.
 */
using System;
using MvvmCross.Platform.Converters;
using Android.Graphics;
using Android.Content;
using Teltetec.Core.Domain.DeltaModule.Model;
using System.Globalization;

namespace Raldalia.Droid.Converters
{
	/// <summary>
	/// Turns a setup workflow state into status text.
	/// </summary>
	public class DeviceSetupStateToTextConverter :
		MvxValueConverter<AudioDeviceSetupWorkflow.State, string>
	{
		protected override string Convert(AudioDeviceSetupWorkflow.State value, Type targetType, object parameter, CultureInfo culture)
		{
			// Each listed case returns at once and no two states share text; for example
			// ConnectingToDevice gives "Connecting to device" and Failure gives "Failed".
			switch (value)
			{
				case AudioDeviceSetupWorkflow.State.Idle:
					return "Idle...";
				case AudioDeviceSetupWorkflow.State.ConnectingToDeviceWiFi:
					return "Connecting to device wifi";
				case AudioDeviceSetupWorkflow.State.ConnectingToDevice:
					return "Connecting to device";
				case AudioDeviceSetupWorkflow.State.ChangingDeviceWiFi:
					return "Changing device wifi";
				// The WaitingForDevice text describes the device joining the network rather than
				// echoing the state name.
				case AudioDeviceSetupWorkflow.State.WaitingForDevice:
					return "Waiting for device to join network";
				case AudioDeviceSetupWorkflow.State.Success:
					return "Success";
				case AudioDeviceSetupWorkflow.State.Failure:
					return "Failed";
				case AudioDeviceSetupWorkflow.State.Cancelling:
					return "Cancelling...";
				case AudioDeviceSetupWorkflow.State.Cancelled:
					return "Cancelled";
			}
			// States not listed here give null, so the bound text is left empty.
			return null;
		}
	}
}
