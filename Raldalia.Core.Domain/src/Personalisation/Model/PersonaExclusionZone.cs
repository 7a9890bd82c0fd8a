/*
 * Keeps an in-memory list of excluded persona profile ids. Duplicates are stored again, and
 * lookups use case-sensitive ordinal comparison.
 */
using System.Collections.Generic;

namespace Raldalia.Core.Domain.Personalisation.Model
{
    public class PersonaExclusionZone : IPersonaExclusionZone
    {
        private List<string> _excludedProfiles = new List<string>();

        public void Add(string personaProfileId)
        {
            _excludedProfiles.Add(personaProfileId);
        }

        public bool IsExcluded(string personaProfileId)
        {
            return _excludedProfiles.Contains(personaProfileId);
        }
    }
}
