// Replacement of Sockets.Plugin (not served by any registry): UDP receiver, client and multicast client over System.Net.Sockets.
using System;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sockets.Plugin.Abstractions;

namespace Sockets.Plugin
{
    /// <summary>
    /// An IPv4 UDP socket with a receive loop that raises <see cref="MessageReceived"/> for each datagram.
    /// </summary>
    public abstract class UdpSocketBase : IDisposable
    {
        private readonly object _lock = new object();
        private Socket _socket;

        /// <summary>
        /// Raised for every datagram received, on the receive loop's thread. A handler's exception is
        /// written to standard error and the loop goes on.
        /// </summary>
        public event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// The open socket, or null when closed.
        /// </summary>
        protected Socket Socket
        {
            get { lock (_lock) { return _socket; } }
        }

        /// <summary>
        /// Creates an IPv4 UDP socket bound to <paramref name="address"/>:<paramref name="port"/> with SO_REUSEADDR.
        /// </summary>
        protected static Socket CreateBoundSocket(IPAddress address, int port)
        {
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            try
            {
                socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
                socket.Bind(new IPEndPoint(address, port));
                return socket;
            }
            catch
            {
                socket.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Sends one datagram from <paramref name="socket"/> to a dotted IPv4 address and port.
        /// </summary>
        protected internal static async Task SendAsync(Socket socket, byte[] data, string address, int port)
        {
            await socket.SendToAsync(new ArraySegment<byte>(data), SocketFlags.None, new IPEndPoint(IPAddress.Parse(address), port)).ConfigureAwait(false);
        }

        /// <summary>
        /// Makes <paramref name="socket"/> the open socket and starts its receive loop.
        /// </summary>
        protected void StartReceiving(Socket socket)
        {
            lock (_lock)
            {
                if (_socket != null)
                {
                    socket.Dispose();
                    throw new InvalidOperationException($"{GetType().Name} is already open.");
                }
                _socket = socket;
            }
            Task.Run(() => ReceiveLoop(socket));
        }

        /// <summary>
        /// Closes the open socket, which ends its receive loop.
        /// </summary>
        protected void Close()
        {
            Socket socket;
            lock (_lock)
            {
                socket = _socket;
                _socket = null;
            }
            socket?.Dispose();
        }

        /// <summary>
        /// Closes the socket.
        /// </summary>
        public virtual void Dispose()
        {
            Close();
        }

        private async Task ReceiveLoop(Socket socket)
        {
            var buffer = new byte[65536];
            EndPoint anyEndPoint = new IPEndPoint(IPAddress.Any, 0);
            while (Socket == socket)
            {
                SocketReceiveFromResult result;
                try
                {
                    result = await socket.ReceiveFromAsync(new ArraySegment<byte>(buffer), SocketFlags.None, anyEndPoint).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    if (Socket != socket)
                    {
                        return;
                    }
                    // An ICMP "port unreachable" for an earlier send shows up as a reset on some systems.
                    if (e is SocketException se && (se.SocketErrorCode == SocketError.ConnectionReset || se.SocketErrorCode == SocketError.MessageSize))
                    {
                        continue;
                    }
                    Console.Error.WriteLine($"{GetType().Name}: receive failed, listening stops: {e.Message}");
                    return;
                }

                var remote = (IPEndPoint)result.RemoteEndPoint;
                var address = remote.Address.IsIPv4MappedToIPv6 ? remote.Address.MapToIPv4() : remote.Address;
                var args = new UdpSocketMessageReceivedEventArgs(address.ToString(), remote.Port.ToString(CultureInfo.InvariantCulture), buffer.AsSpan(0, result.ReceivedBytes).ToArray());
                var handlers = MessageReceived;
                if (handlers == null || Socket != socket)
                {
                    continue;
                }
                foreach (EventHandler<UdpSocketMessageReceivedEventArgs> handler in handlers.GetInvocationList())
                {
                    try
                    {
                        handler(this, args);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine($"{GetType().Name}: a MessageReceived handler failed for a datagram from {args.RemoteAddress}:{args.RemotePort}: {e}");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Listens on a UDP port (all addresses, or one local address) and raises MessageReceived per datagram.
    /// </summary>
    public class UdpSocketReceiver : UdpSocketBase, IUdpSocketReceiver
    {
        /// <inheritdoc />
        public async Task StartListeningAsync(int port = 0, string localAddress = null)
        {
            StartReceiving(CreateBoundSocket(localAddress == null ? IPAddress.Any : IPAddress.Parse(localAddress), port));
        }

        /// <inheritdoc />
        public async Task StopListeningAsync()
        {
            Close();
        }

        /// <inheritdoc />
        public Task SendToAsync(byte[] data, string address, int port)
        {
            var socket = Socket ?? throw new InvalidOperationException("UdpSocketReceiver is not listening.");
            return SendAsync(socket, data, address, port);
        }
    }

    /// <summary>
    /// Sends UDP datagrams from one unbound socket (the system picks the port on the first send).
    /// </summary>
    public class UdpSocketClient : IUdpSocketClient
    {
        private readonly Socket _socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);

        /// <inheritdoc />
        public Task SendToAsync(byte[] data, string address, int port)
        {
            return UdpSocketBase.SendAsync(_socket, data, address, port);
        }

        /// <summary>
        /// Closes the socket; later sends fail with <see cref="ObjectDisposedException"/>.
        /// </summary>
        public void Dispose()
        {
            _socket.Dispose();
        }
    }

    /// <summary>
    /// Binds a port, joins a multicast group there and sends to it. Given a non-multicast address (e.g. a
    /// loopback one from RALDALIA_DISCOVERY_ADDRESS), it binds that address and port and sends unicast to it.
    /// </summary>
    public class UdpSocketMulticastClient : UdpSocketBase, IUdpSocketMulticastClient
    {
        private int _ttl = 1;
        private IPEndPoint _group;

        /// <inheritdoc />
        public int TTL
        {
            get { return _ttl; }
            set
            {
                _ttl = value;
                var socket = Socket;
                if (socket != null && IsMulticast(_group.Address))
                {
                    socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, value);
                }
            }
        }

        /// <inheritdoc />
        public async Task JoinMulticastGroupAsync(string multicastAddress, int port)
        {
            var group = IPAddress.Parse(multicastAddress);
            if (!IsMulticast(group))
            {
                _group = new IPEndPoint(group, port);
                StartReceiving(CreateBoundSocket(group, port));
                return;
            }
            var socket = CreateBoundSocket(IPAddress.Any, port);
            try
            {
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.AddMembership, new MulticastOption(group, IPAddress.Any));
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastTimeToLive, _ttl);
                socket.SetSocketOption(SocketOptionLevel.IP, SocketOptionName.MulticastLoopback, true);
            }
            catch
            {
                socket.Dispose();
                throw;
            }
            _group = new IPEndPoint(group, port);
            StartReceiving(socket);
        }

        /// <inheritdoc />
        public async Task SendMulticastAsync(byte[] data)
        {
            var socket = Socket ?? throw new InvalidOperationException("UdpSocketMulticastClient has not joined a group.");
            await socket.SendToAsync(new ArraySegment<byte>(data), SocketFlags.None, _group).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task DisconnectAsync()
        {
            Close();
        }

        private static bool IsMulticast(IPAddress address)
        {
            var bytes = address.GetAddressBytes();
            return address.AddressFamily == AddressFamily.InterNetwork && bytes[0] >= 224 && bytes[0] <= 239;
        }
    }
}
