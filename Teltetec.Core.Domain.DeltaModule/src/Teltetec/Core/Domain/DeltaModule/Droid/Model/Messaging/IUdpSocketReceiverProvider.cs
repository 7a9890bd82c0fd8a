/*
 * Creates UDP socket receivers from the Sockets plugin abstractions.
 */
using Sockets.Plugin.Abstractions;

namespace Teltetec.Core.Domain.DeltaModule.Droid.Model.Messaging
{
    public interface IUdpSocketReceiverProvider
    {
        IUdpSocketReceiver Create();
    }
}
