/*
 * Adds no members to Persona, so it differs only by type.
 */
using Teltetec.Core.Domain.Account.Model;

namespace Raldalia.Application.ViewModels.Personas
{
    public class CreateNewPersonaPlaceholder : Persona
    {
    }
}
