/*
 * Defines the firmware update messages exchanged with a device. Each request subclass fixes its
 * Control code, and some also set a Sequence or content. Only Control, Sequence and ControlContent
 * are marked for JSON. FirmwareUpdateResponseMessage fills those same fields from a device's JSON
 * reply and also reads the control result and the update state.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages.FirmwareUpdate
{
	public class FirmwareAutoDownloadMessage : FirmwareUpdateMessage
	{
		public FirmwareAutoDownloadMessage(object sender, AudioDevice device) : base(sender, device) => Control = 7;
	}

	public class FirmwareCancelUpdateMessage : FirmwareUpdateMessage
	{
		public FirmwareCancelUpdateMessage(object sender, AudioDevice device) : base(sender, device) => Control = 255;
	}

	public class FirmwareCheckVersionMessage : FirmwareUpdateMessage
	{
		public FirmwareCheckVersionMessage(object sender, AudioDevice device) : base(sender, device) => Control = 2;
	}

	public class FirmwareDownloadPackageMessage : FirmwareUpdateMessage
	{
		public FirmwareDownloadPackageMessage(object sender, AudioDevice device, Uri firmwareUri) : base(sender, device) 
		{
			Control = 6;
			// Sends the firmware location as an absolute URI string; a relative Uri makes
			// AbsoluteUri throw.
			ControlContent = firmwareUri.AbsoluteUri;
			Sequence = 10;
		}
	}

	public class FirmwareDownloadUpdateMessage : FirmwareUpdateMessage
	{
		public FirmwareDownloadUpdateMessage(object sender, AudioDevice device) : base(sender, device) => Control = 3;
	}

	public class FirmwareManualDownloadMessage : FirmwareUpdateMessage
	{
		public FirmwareManualDownloadMessage(object sender, AudioDevice device) : base(sender, device) => Control = 8;
	}

	/// <summary>
	/// Opt-in serialization means only members marked JsonProperty are written, which keeps any
	/// unmarked base-class members out of the JSON.
	/// </summary>
	[JsonObject(MemberSerialization.OptIn)]
	public abstract class FirmwareUpdateMessage : AudioDeviceMessageBase
	{
		public FirmwareUpdateMessage(object sender, AudioDevice device) : base(sender, device) 
		{
		}

		[JsonProperty]
		public int Control { get; set; }

		[JsonProperty]
		public int Sequence { get; set; }

		[JsonProperty]
		public string ControlContent { get; set; }
	}

	public class FirmwareUpdateResponseMessage : FirmwareUpdateMessage
	{
		public FirmwareUpdateResponseMessage(object sender, AudioDevice device, string rawData) : base(sender, device) => Parse(rawData);

		public ControlResult ControlResult { get; set; }

		public FirmwareUpdateState State { get; set; }
		
		/// <summary>
		/// Each value is read as text first, so numbers sent as strings or as plain numbers both
		/// work. An unparseable Control or SEQ is skipped, but a bad ControlResult or state makes
		/// int.Parse throw out of the constructor.
		/// </summary>
		void Parse(string rawData)
		{
			var json = JObject.Parse(rawData);

			JToken control;
			if (json.TryGetValue("Control", out control))
			{
				if (int.TryParse(control.Value<string>(), out int intVal))
				{
					Control = intVal;
				}
			}

			JToken sequence;
			// Replies name the sequence key SEQ rather than Sequence.
			if (json.TryGetValue("SEQ", out sequence))
			{
				if (int.TryParse(sequence.Value<string>(), out int intVal))
				{
					Sequence = intVal;
				}
			}

			JToken controlResult;
			if (json.TryGetValue("ControlResult", out controlResult))
			{
				// Any integer is cast to the enum, even one with no named member.
				ControlResult = (ControlResult)int.Parse(controlResult.Value<string>());
			}

			JToken updateState;
			// UpdateState takes precedence over State, and Content over ControlContent, when a
			// reply carries both.
			if (json.TryGetValue("UpdateState", out updateState))
			{
				State = (FirmwareUpdateState)int.Parse(updateState.Value<string>());
			}
			else if (json.TryGetValue("State", out updateState))
			{
				State = (FirmwareUpdateState)int.Parse(updateState.Value<string>());
			}


			JToken content;
			if (json.TryGetValue("Content", out content))
			{
				ControlContent = content.Value<string>();
			}
			else if (json.TryGetValue("ControlContent", out content))
			{
				ControlContent = content.Value<string>();
			}
		}
	}

	public class FirmwareUpdateSpeakerMessage : FirmwareUpdateMessage
	{
		public FirmwareUpdateSpeakerMessage(object sender, AudioDevice device) : base(sender, device) 
		{
			Control = 4;
			Sequence = 20;
		}
	}

	public class FirmwareUpdateStatusMessage : FirmwareUpdateMessage
	{
		public FirmwareUpdateStatusMessage(object sender, AudioDevice device) : base(sender, device) => Control = 0;
	}

	public class FirmwareUploadPackageMessage : FirmwareUpdateMessage
	{
		public FirmwareUploadPackageMessage(object sender, AudioDevice device) : base(sender, device) => Control = 5;
	}

	[JsonObject(MemberSerialization.OptIn)]
	public class FirmwareVerifyPackageMessage : FirmwareUpdateMessage
	{
		public FirmwareVerifyPackageMessage(object sender, AudioDevice device) : base(sender, device) => Control = 1;
	}
}
