/*
 * Saves and loads the selected ProfileCategory list asynchronously, keyed by user profile ID.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Teltetec.Core.Domain.TasteProfile.Model;

namespace Raldalia.Core.Domain.Personalisation.Model
{
	public interface ISelectedGenresRepository
	{
		Task Save(List<ProfileCategory> state, string userProfileId);
		Task<List<ProfileCategory>> Load(string userProfileId);
	}
}
