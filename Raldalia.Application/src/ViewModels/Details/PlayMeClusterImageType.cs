/*
 * Enumerates six image kinds, combining full, discovery, favourites and genre variants.
 */
namespace Raldalia.Application.ViewModels.Details
{
    public enum PlayMeClusterImageType
    {
        Full,
        Discovery,
        Favourites,
        GenreDiscovery,
        GenreFavourites,
        Genre
    }
}
