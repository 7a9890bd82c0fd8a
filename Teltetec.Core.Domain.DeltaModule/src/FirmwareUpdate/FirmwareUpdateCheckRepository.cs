/*
 * Stores the last firmware check response for each device in the Akavache cache held by the
 * injected cache manager. Save keys each entry by the response's DeviceId, and Load looks it up by
 * device Id. Both use the same "FWCheck" prefix, so the two must stay in step.
 */
using System;
using System.Threading.Tasks;
using Akavache;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Reactive.Linq;

namespace Teltetec.Core.Domain.DeltaModule.Model.FirmwareUpdate
{
    public class FirmwareUpdateCheckRepository : IFirmwareUpdateCheckRepository
    {
        private ICacheManager _cacheManager;

        public FirmwareUpdateCheckRepository(ICacheManager cacheManager)
        {
            _cacheManager = cacheManager;
        }

        public async Task<FirmwareCheckResponse> Load(AudioDevice device)
        {
            try
            {
                // A missing key or any other failure is swallowed and reported as null, so callers
                // treat "no cached check" and "cache error" alike.
                return await _cacheManager.Cache.GetObject<FirmwareCheckResponse>(CreateKey(device.Id));
            }
            catch
            {
                // Ignored
            }

            return null;
        }

        public async Task Save(FirmwareCheckResponse response)
        {
            // Inserting under an existing key replaces the earlier response for that device.
            await _cacheManager.Cache.InsertObject(CreateKey(response.DeviceId), response);
        }

        private string CreateKey(string deviceId)
        {
            return $"FWCheck{deviceId}";
        }
    }
}
