/*
 * A Playlist subtype with no members, distinct from Playlist only by type.
 */
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Application.ViewModels
{
    public class PlaylistSeeAllPlaceholder : Playlist
    {
    }
}
