/*
 * Saves and loads the full PresetInfo list asynchronously as one unit.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Raldalia.Core.Domain.Presets.Model;

namespace Raldalia.Core.Domain.Presets.Model
{
	public interface IPresetInfoRepository
	{
		Task Save(List<PresetInfo> state);

		Task<List<PresetInfo>> Load();
	}
}
