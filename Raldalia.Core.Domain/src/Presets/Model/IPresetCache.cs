/*
 * Fills extra information into PresetInfo objects asynchronously, for one preset or a whole list.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Raldalia.Core.Domain.Presets.Model;

namespace Raldalia.Core.Domain.Presets.Model
{
	public interface IPresetCache
	{
		Task PopulateAdditionalInfo(List<PresetInfo> presetInfos);

		Task PopulateAdditionalInfo(PresetInfo preset);
	}
}
