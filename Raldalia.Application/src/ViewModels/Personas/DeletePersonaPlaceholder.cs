/*
 * Adds no members to MyMix, so it differs only by type.
 */
using Teltetec.Core.Infrastructure.CoreTypes;

namespace Raldalia.Application.ViewModels.Personas
{
    public class DeletePersonaPlaceholder : MyMix
    {
    }
}
