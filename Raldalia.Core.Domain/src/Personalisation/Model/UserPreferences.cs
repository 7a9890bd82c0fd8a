/*
 * Declares storage for lists of selected genres and a data type describing how one genre is laid
 * out in a taste profile. The repository stores ProfileCategory lists under the key selectedGenres
 * and adds per-user Save and Load signatures. UserTasteGenreAffinity holds plain offsets, size,
 * name, artist count and alignment.
 */
using Teltetec.Core.Domain.TasteProfile.Model;
using Teltetec.Core.Infrastructure.Caching;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Raldalia.Core.Domain.Personalisation.Model
{
    public interface ISelectedGenresRepository : IRepository<List<ProfileCategory>>
    {
        Task Save(List<ProfileCategory> state, string userProfileId);
        Task<List<ProfileCategory>> Load(string userProfileId);
    }

    public class SelectedGenresRepository : RepositoryBase<List<ProfileCategory>>, ISelectedGenresRepository
    {
        public SelectedGenresRepository(ICacheManager cacheMan) : base("selectedGenres", cacheMan)
        {
        }

        public override bool IsTemporaryData => false;

        /// <summary>
        /// This is an explicit implementation, so it is reached only through an
        /// ISelectedGenresRepository reference, and it forwards the profile id to the base Save.
        /// </summary>
        Task ISelectedGenresRepository.Save(List<ProfileCategory> state, string userProfileId)
        {
            return base.Save(state, userProfileId);
        }
    }

    public class UserTasteGenreAffinity
    {
        public UserTasteGenreAffinity() { }

        public int XOffset { get; set; }

        public int YOffset { get; set; }

        public int Size { get; set; }

        public string Name { get; set; }

        public int NumberArtists { get; set; }

        public bool IsLeftAligned { get; set; }
    }
}
