/*
 * Stores the whole PresetInfo list through the cache-backed repository base under a fixed key;
 * PresetCache loads and saves it as one value.
 */
using System.Collections.Generic;
using Teltetec.Core.Infrastructure.Caching;
using Teltetec.Core.Infrastructure.Logging;

namespace Raldalia.Core.Domain.Presets.Model
{
    public class PresetInfoRepository : RepositoryBase<List<PresetInfo>> , IPresetInfoRepository
    {
        public PresetInfoRepository(ICacheManager cacheMan)
            : base("presetInfos", cacheMan)
        {
        }
    }
}
