/*
 * Implements first-run actions by navigation: Wi-Fi selection opens the speaker Wi-Fi setup view,
 * and profile setup opens artist selection.
 */
using Teltetec.ApplicationHelpers.Navigation;
using Raldalia.Application.ViewModels.Personalisation;
using Raldalia.Core.Domain.Ftu.Model;

namespace Raldalia.Application.ViewModels.FTU
{
    public class FtuExternalActions : TeltetecNavigatingObject, IFtuExternalActions
    {
        public void SelectWifi(string deviceId = null)
        {
            // A null deviceId makes the Wi-Fi view run in initial-setup mode.
            ShowViewModel<SetupAudioDeviceWifiViewModel>(new { deviceId = deviceId });
        }

        public void SetupProfile()
        {
            ShowViewModel<ArtistSelectionViewModel>();
        }
    }
}
