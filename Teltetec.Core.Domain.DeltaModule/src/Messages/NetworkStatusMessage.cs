/*
 * Carries a device's network status text to subscribers unchanged, without parsing it into a typed
 * value.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model.Messages
{
    public class NetworkStatusMessage : AudioDeviceMessageBase
    {
        public NetworkStatusMessage(object sender, AudioDevice device, string networkStatus) : base(sender, device)
        {
            NetworkStatus = networkStatus;
        }

        public string NetworkStatus { get; private set; }
    }
}
