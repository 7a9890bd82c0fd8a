/*
 * Pairs a display name with one of six favourites category kinds, both settable after
 * construction.
 */
using System;
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Application.ViewModels.Favourites
{
	public class Category
    {
        public Category(CategoryType type, string name)
        {
			Type = type;
			Name = name;
        }

        public enum CategoryType
        {
            Genres,
            Artists,
            Playlists,
            Albums,
            Tracks,
            RadioStations,
        }

        public string Name { get; set; }

		public CategoryType Type { get; set; }
    }
}
