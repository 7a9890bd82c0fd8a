/*
 * Reacts to an audio device taking focus by showing the mini player view model after a short
 * pause.
 */
using System;
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.DomainEvents;
using Teltetec.Core.Infrastructure.EventBus;
using Teltetec.Core.Infrastructure.Logging;
using Raldalia.Application.ViewModels.Player;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.UI;

namespace Raldalia.Application.DomainEventHandlers
{
    public class AudioDeviceFocusHandler : MvxNavigatingObject, IHandles<AudioDeviceFocusEvent>
    {
        public async void Handle(AudioDeviceFocusEvent args)
        {
         	 // Handle is async void, so the 250 ms wait does not hold up the event's sender, and
         	 // exceptions here are not returned to it.
         	 await Task.Delay(250);
             ShowViewModel<MiniPlayerViewModel>();
        }
    }
}
