/*
 * Decodes a six-byte source status into the sources this device model offers. Each source is
 * flagged connected from a bit of the last byte and numbered in display order. Any other length
 * leaves Sources empty.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Teltetec.Core.Domain.DeltaModule.Model.SettingStates;
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class SourceStatusMessage : AudioDeviceMessageBase
	{
		public List<RaldaliaAudioSourceInfo> Sources { get; private set; } = new List<RaldaliaAudioSourceInfo>();

		public SourceStatusMessage(object sender, AudioDevice device, byte[] sourceInfo) : base(sender, device)
		{
			if (sourceInfo.Length == 6)
			{
				var sortedSources = SourcesForCurrentDevice();
				var sources = new List<RaldaliaAudioSourceInfo>();
				var bits = new BitArray(new[] { (int)sourceInfo[5] });
				for (int i = 0; i <= 11; i++)
				{
					sources.Add(new RaldaliaAudioSourceInfo
					{
						Source = (RaldaliaAudioSource)i,
						Connected = bits[i]
					});
				}

				var orderedSources = from s in sources
									 join x in sortedSources on s.Source equals x
									 orderby x
									 select s;

				// The join drops sources missing from the model's list, and sorting by list
				// position puts the presets first, then Aux, Bluetooth and USB, then Optical and
				// HDMI where present.
				Sources = orderedSources.OrderBy(s => sortedSources.IndexOf(s.Source)).ToList();
				for (int i = 0; i < orderedSources.Count(); i++)
				{
					// SourceId is the 1-based display position, e.g. Preset1 gets 1 and USB gets
					// 8.
					Sources[i].SourceId = i + 1;
				}
			}
		}

		List<RaldaliaAudioSource> SourcesForCurrentDevice()
		{
			var sources = new List<RaldaliaAudioSource> { RaldaliaAudioSource.Preset1, RaldaliaAudioSource.Preset2, RaldaliaAudioSource.Preset3,
				RaldaliaAudioSource.Preset4, RaldaliaAudioSource.Preset5, RaldaliaAudioSource.Aux, RaldaliaAudioSource.Bluetooth, RaldaliaAudioSource.USB };

			// Model "0905" adds Optical, "0907" adds Optical and HDMI, and any other or missing
			// model keeps the eight base sources.
			switch (Device.ModuleName?.ModelId)
			{
				case "0905":
					sources.Add(RaldaliaAudioSource.Optical);
					break;

				case "0907":
					sources.AddRange(new[] { RaldaliaAudioSource.Optical, RaldaliaAudioSource.HDMI });
					break;

				default:
					break;
			}

			return sources;
		}
	}
}
