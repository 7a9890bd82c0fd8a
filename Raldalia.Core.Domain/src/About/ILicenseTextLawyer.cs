/*
 * Declares a contract that loads license text as an HTML string.
 */
namespace Raldalia.Core.Domain.About
{
	public interface ILicenseTextLawyer
	{
		string LoadLicenseTextHtml();
	}
}
