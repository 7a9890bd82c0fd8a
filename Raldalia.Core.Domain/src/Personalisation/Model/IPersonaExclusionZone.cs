/*
 * Adds persona profile IDs and checks whether a given ID is excluded.
 */
namespace Raldalia.Core.Domain.Personalisation.Model
{
	public interface IPersonaExclusionZone
	{
		void Add(string personaProfileId);

		bool IsExcluded(string personaProfileId);
	}
}
