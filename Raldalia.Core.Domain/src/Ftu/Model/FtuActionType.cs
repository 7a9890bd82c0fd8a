/*
 * Lists the three kinds of FTU action: primary, secondary and service.
 */
namespace Raldalia.Core.Domain.Ftu.Model
{
	public enum FtuActionType
	{
		Primary,
		Secondary,
		Service,
	}
}
