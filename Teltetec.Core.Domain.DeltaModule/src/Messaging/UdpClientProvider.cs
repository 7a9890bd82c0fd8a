/*
 * Holds two UDP clients. The first is a per-instance multicast client that Create replaces,
 * disposing the old one, and that Clear disposes. The second is a static, lazily built
 * UdpSocketClient shared by every provider and used for sending. RecreateSocketClient swaps in a
 * new Lazy, so the next GetUdpSocketClient call builds a fresh client.
 */
using System;
using Sockets.Plugin;
using Sockets.Plugin.Abstractions;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public class UdpClientProvider : IUdpClientProvider
    {
        private IUdpSocketMulticastClient _udpClient;
        private static object _lock = new object();

        private static Lazy<UdpSocketClient> _socketClient = new Lazy<UdpSocketClient>(() => new UdpSocketClient());

        public bool IsConfigured
        {
            get { return _udpClient != null; }
        }

        public IUdpSocketMulticastClient Instance
        {
            get { return _udpClient; }
        }

        public IUdpSocketMulticastClient Create()
        {
            Clear();
            _udpClient= new UdpSocketMulticastClient();
            return _udpClient;
        }

        public void Clear()
        {
            _udpClient?.Dispose();
            _udpClient = null;
        }

        public IUdpSocketClient GetUdpSocketClient()
        {
            return _socketClient.Value;
        }

        public void RecreateSocketClient()
        {
            lock (_lock)
            {
                // Checking IsValueCreated avoids building a client only to dispose it.
                if (_socketClient.IsValueCreated)
                {
                    _socketClient.Value.Dispose();
                }
                _socketClient = new Lazy<UdpSocketClient>(() => new UdpSocketClient());

            }
        }
    }
}
