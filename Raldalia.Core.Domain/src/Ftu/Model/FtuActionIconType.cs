/*
 * Lists the icon kinds an FTU action can carry, starting with None.
 */
namespace Raldalia.Core.Domain.Ftu.Model
{
	public enum FtuActionIconType
	{
		None,
		Facebook,
		Google,
	}
}
