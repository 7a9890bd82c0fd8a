/*
 * State-change receiver lifecycle: Init, ReInit and Stop, each awaitable.
 */
using System.Threading.Tasks;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public interface IStateChangeMessageReceiver
    {
        Task Init();

        Task ReInit();

        Task Stop();
    }
}
