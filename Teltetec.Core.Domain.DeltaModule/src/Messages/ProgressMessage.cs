using System;
using Newtonsoft.Json.Linq;
using Teltetec.Core.Infrastructure.Logging;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class ProgressMessage : AudioDeviceMessageBase
	{
		/// <summary>
		/// Parsing happens in the constructor, so a reply that fails to parse still yields a
		/// message with zero progress and duration and null identifiers.
		/// </summary>
		public ProgressMessage(object sender, AudioDevice device, string messageData) : base(sender, device) => 
			Parse(messageData);

		public int Progress { get; private set; }
		public int Duration { get; private set; }
		public string PlayIdentity { get; private set; }
		public string SongRef { get; private set; }

		/// <summary>
		/// Each field is read in order inside one try, so a failure on "current" leaves every later
		/// property unset.
		/// </summary>
		private void Parse(string messageData)
		{
			try
			{
				var current = JObject.Parse(messageData).Value<string>("current");
				Progress = Convert.ToInt32(current);

				var total = JObject.Parse(messageData).Value<string>("total");
				Duration = Convert.ToInt32(total);

				// we need to keep track of song ref so as to not use progress messages from
				// a previous song
				SongRef = JObject.Parse(messageData).Value<string>("song_ref");

				// play identity changes every play and is reset when a new source is selected.
				PlayIdentity = JObject.Parse(messageData).Value<string>("play_identity");
			}
			catch (Exception ex)
			{
				Logger.Debug(string.Format("Could not parse Progress Message {0}, {1}", messageData, ex));
			}
		}
	}
}
