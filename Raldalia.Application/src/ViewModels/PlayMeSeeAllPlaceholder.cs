/*
 * A MyMix subtype with no members, distinct from MyMix only by type.
 */
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Application.ViewModels
{
    public class PlayMeSeeAllPlaceholder : MyMix
    {
    }
}
