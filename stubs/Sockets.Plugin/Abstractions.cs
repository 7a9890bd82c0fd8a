// Replacement of Sockets.Plugin (not served by any registry): the UDP interfaces and event arguments the app uses.
using System;
using System.Threading.Tasks;

namespace Sockets.Plugin.Abstractions
{
    /// <summary>
    /// A datagram received by a UDP socket.
    /// </summary>
    public class UdpSocketMessageReceivedEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for one datagram.
        /// </summary>
        public UdpSocketMessageReceivedEventArgs(string remoteAddress, string remotePort, byte[] byteData)
        {
            RemoteAddress = remoteAddress;
            RemotePort = remotePort;
            ByteData = byteData;
        }

        /// <summary>
        /// The sender's address as a dotted IPv4 string, e.g. "127.0.0.2".
        /// </summary>
        public string RemoteAddress { get; }

        /// <summary>
        /// The sender's port, as text.
        /// </summary>
        public string RemotePort { get; }

        /// <summary>
        /// The datagram's bytes.
        /// </summary>
        public byte[] ByteData { get; }
    }

    /// <summary>
    /// Listens for UDP datagrams on a port and can answer from that port.
    /// </summary>
    public interface IUdpSocketReceiver : IDisposable
    {
        /// <summary>
        /// Raised for every datagram received, on the receive loop's thread.
        /// </summary>
        event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Binds <paramref name="port"/> (0: any free port) on <paramref name="localAddress"/> (null: all addresses),
        /// with address reuse, and starts receiving.
        /// </summary>
        Task StartListeningAsync(int port = 0, string localAddress = null);

        /// <summary>
        /// Stops receiving and closes the socket.
        /// </summary>
        Task StopListeningAsync();

        /// <summary>
        /// Sends a datagram from the listening socket (so its source is the bound address and port).
        /// </summary>
        Task SendToAsync(byte[] data, string address, int port);
    }

    /// <summary>
    /// Sends UDP datagrams from an ephemeral port.
    /// </summary>
    public interface IUdpSocketClient : IDisposable
    {
        /// <summary>
        /// Sends <paramref name="data"/> as one datagram to <paramref name="address"/>:<paramref name="port"/>.
        /// </summary>
        Task SendToAsync(byte[] data, string address, int port);
    }

    /// <summary>
    /// Joins a multicast group on a port, receives what reaches that port and sends to the group.
    /// </summary>
    public interface IUdpSocketMulticastClient : IDisposable
    {
        /// <summary>
        /// Raised for every datagram received, on the receive loop's thread.
        /// </summary>
        event EventHandler<UdpSocketMessageReceivedEventArgs> MessageReceived;

        /// <summary>
        /// Time to live of sent multicast datagrams.
        /// </summary>
        int TTL { get; set; }

        /// <summary>
        /// Binds <paramref name="port"/> and joins <paramref name="multicastAddress"/>. A non-multicast address
        /// (e.g. a loopback one) is used as a unicast address instead: the socket binds that address and sends to it.
        /// </summary>
        Task JoinMulticastGroupAsync(string multicastAddress, int port);

        /// <summary>
        /// Sends <paramref name="data"/> to the joined group and port.
        /// </summary>
        Task SendMulticastAsync(byte[] data);

        /// <summary>
        /// Leaves the group and closes the socket.
        /// </summary>
        Task DisconnectAsync();
    }
}
