/*
 * Reads pairing info; text containing "paired," in any case marks the device paired.
 */
using System;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
	public class StereoPairInfoMessage : AudioDeviceMessageBase
	{		
		const string PairPrefix = "paired,";

		public StereoPairInfoMessage(object sender, AudioDevice device, string pairinfo) : base(sender, device) => 
			Parse(pairinfo);

		public bool IsPaired { get; private set;  }

		public string PairName { get; private set; }

		void Parse(string pairinfo)
		{
			if (pairinfo != null)
			{
				var info = pairinfo.ToLower();
				if (info.Contains(PairPrefix))
				{
					IsPaired = true;
					// PairName is lower-cased with every "paired," removed, e.g. "Paired,Kitchen"
					// gives "kitchen".
					PairName = info.Replace(PairPrefix, string.Empty);
				}
			}
		}
	}
}
