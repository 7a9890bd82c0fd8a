/*
 * Supplies multicast and plain UDP clients from the Sockets plugin; IsConfigured reports
 * readiness, and Clear and RecreateSocketClient reset the clients.
 */
using Sockets.Plugin.Abstractions;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public interface IUdpClientProvider
	{
        bool IsConfigured { get; }

        IUdpSocketMulticastClient Instance { get; }

		IUdpSocketMulticastClient Create();

        void Clear();

        IUdpSocketClient GetUdpSocketClient();

        void RecreateSocketClient();
	}
}
