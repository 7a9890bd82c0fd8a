/*
 * Declares FTU actions for choosing Wi-Fi, optionally by device name, and for profile setup.
 */
namespace Raldalia.Core.Domain.Ftu.Model
{
	public interface IFtuExternalActions
	{
		void SelectWifi(string deviceName = null);
		void SetupProfile();
	}
}
