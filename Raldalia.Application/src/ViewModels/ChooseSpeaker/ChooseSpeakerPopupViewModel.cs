/*
 * Picker whose list mirrors the local device manager: it copies the manager's devices on appearing
 * and recopies the whole list on every change until the view disappears.
 */
using System.Collections.Specialized;
using System.Threading.Tasks;

using Teltetec.Core.Domain.DeltaModule.Model;

using Teltetec.Core.Infrastructure.Api;

using Raldalia.Application.Services;

namespace Raldalia.Application.ViewModels.ChooseSpeaker
{
    public class ChooseSpeakerPopupViewModel : ChooseSpeakerBaseViewModel
    {
        public ChooseSpeakerPopupViewModel(IAudioDeviceManager deviceManager, IPlayabilityService playability, IApi api)
            : base(deviceManager, playability, api)
        {
        }

        public override async Task OnAppearing()
        {
            Devices.ReplaceWith(_deviceManager.Devices);
            // Subscribed after the first copy and removed in OnDisappearing, so the handler lives
            // only while the view is shown.
            _deviceManager.Devices.CollectionChanged += UpdateDevicesListFromDeviceManager;

            await base.OnAppearing();
        }

        public override Task OnDisappearing()
        {
            _deviceManager.Devices.CollectionChanged -= UpdateDevicesListFromDeviceManager;

            return base.OnDisappearing();
        }

        private void UpdateDevicesListFromDeviceManager(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The event's change details are ignored; the full list is copied on the main thread.
            InvokeOnMainThread(() => Devices.ReplaceWith(_deviceManager.Devices));
        }
    }
}
