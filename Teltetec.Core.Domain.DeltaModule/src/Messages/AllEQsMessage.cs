/*
 * Turns a raw JSON array into the device's list of available EQ settings. Each element's
 * voicingId, name and description become one EQSetting. Parsing runs in the constructor, so
 * Settings is filled as soon as the message exists.
 */
using System;
using System.Collections.Generic;
using Teltetec.Core.Domain.DeltaModule.Model.Settings;
using Teltetec.Core.Infrastructure.Logging;
using Newtonsoft.Json.Linq;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class AllEQsMessage : AudioDeviceMessageBase
    {
        public AllEQsMessage(object sender, AudioDevice device, string rawData) : base(sender, device)
        {
            Parse(rawData);
        }

        public EQSetting[] Settings { get; private set; }

        private void Parse(string rawData)
        {
            var settings = new List<EQSetting>();
            try
            {
                foreach (var entry in JArray.Parse(rawData))
                {
                    settings.Add(new EQSetting
                    {
                        ID = entry.Value<string>("voicingId"),
                        Name = entry.Value<string>("name"),
                        Description = entry.Value<string>("description")
                    });
                }

            }
            catch (Exception e)
            {
                Logger.Error($"Exception when parsing available EQs\nData: {rawData}\nException: {e}");
            }
            // This runs after the catch as well, so Settings is never null. On bad input it holds
            // the entries read before the failure: two if the third element throws, none if
            // rawData is not an array.
            Settings = settings.ToArray();
        }
    }
}
