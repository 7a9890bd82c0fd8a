/*
 * Reads the entries under the "capabilities" JSON key of a device message into a list of strings.
 * Parse errors are logged and keep whatever entries were already added.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class MusicCapabilitiesMessage : AudioDeviceMessageBase
	{
		public MusicCapabilitiesMessage(object sender, AudioDevice device, string messageData) : base(sender, device) => Parse(messageData);

		public List<string> Capabilities { get; private set; }

		private void Parse(string messageData)
		{
			// The list is created before parsing, so unreadable data leaves an empty list rather
			// than null.
			Capabilities = new List<string>();

			try
			{
				var jsonString = JObject.Parse(messageData).SelectToken("capabilities");
				foreach (var capability in jsonString)
				{
					Capabilities.Add((string)capability.Last);
				}
			}
			catch (Exception ex)
			{
				Logger.Debug(string.Format("Could not parse MusicCapabilitiesMessage Message {0}, {1}", messageData, ex));
			}
		}

		class Capability
		{
			public string name { get; set; }
		}

		class CapabilitiesMessage
		{
			public List<Capability> capabilities { get; set; }
		}
	}
}
