// Replaces the maker's missing Teltetec.Core.Infrastructure.Environment.INetworkInformation and NetworkInformation.
namespace Teltetec.Core.Infrastructure.Environment
{
    /// <summary>
    /// Whether the phone has a network.
    /// </summary>
    public interface INetworkInformation
    {
        /// <summary>True when a network interface other than loopback is up.</summary>
        bool IsConnected { get; }
    }

    /// <summary>
    /// Asks the operating system's network interfaces.
    /// </summary>
    public class NetworkInformation : INetworkInformation
    {
        /// <inheritdoc />
        public bool IsConnected => System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
    }
}
