/*
 * Receiver lifecycle: Init, ReInit and Stop, each awaitable.
 */
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public interface IAudioDeviceMessageReceiver
    {
        Task Init();
        Task ReInit();

        Task Stop();
    }
}
