/*
 * Turns a device's Wi-Fi scan JSON into a list of named, distinct access points, reading each
 * entry's ssid and cap fields. Empty input yields an empty list, and JSON errors are logged and
 * set ParseFailed.
 */
using System.Collections.Generic;
using Teltetec.Core.Infrastructure.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Domain.DeltaModule.Model.Configuration;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class WiFiScanMessage : AudioDeviceMessageBase
	{
		public WiFiScanMessage(object sender, AudioDevice device, string wifiPoints) : base(sender, device) => Parse(wifiPoints);

		public List<WifiPoint> WifiPoints { get; } = new List<WifiPoint>();

		public bool ParseFailed { get; private set; }

		void Parse(string wifiPoints)
		{
			if (string.IsNullOrEmpty(wifiPoints))
			{
				return;
			}

			// handle instances where the speaker leaves "\n" in the response
			// to delineate some end bit.
			var lineIndex = wifiPoints.IndexOf('\n');
			if (lineIndex >= 0)
			{
				// Keeps only the text before the first newline, so a trailing marker line never
				// reaches the JSON parser.
				wifiPoints = wifiPoints.Substring(0, lineIndex);
			}

			try
			{
				var json = JToken.Parse(wifiPoints).Values<JToken>();
				foreach (var point in json)
				{
					var wifiPoint = new WifiPoint(point.Value<string>("ssid"));
					wifiPoint.ParseCapabilities(point.Value<string>("cap"));

					// Entries with an empty name are skipped, and Contains relies on WifiPoint's
					// own equality to drop duplicates.
					if (!string.IsNullOrEmpty(wifiPoint.Name) && !WifiPoints.Contains(wifiPoint))
					{
						WifiPoints.Add(wifiPoint);
					}
				}

				Logger.Debug($"{WifiPoints.Count} wifi points found");
			}
			catch (JsonException ex)
			{
				Logger.Debug($"Exception parsing device wifi scan results: {ex.Message}");
				ParseFailed = true;
			}
		}
	}
}
