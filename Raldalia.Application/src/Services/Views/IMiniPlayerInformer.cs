/*
 * Exposes a settable visibility flag, with change notification, for a mini player.
 */
using System.ComponentModel;

namespace Raldalia.Application.Services.Views
{
    public interface IMiniPlayerInformer : INotifyPropertyChanged
    {
        bool IsVisible { get; set; }
    }
}
