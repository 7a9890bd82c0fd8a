/*
 * Sends commands to a device by id, by device object, or by address and port, and sends raw bytes
 * through Send. EnableAcknowledgeRetry can be set but not read. MessageReceived takes an incoming
 * command together with its device.
 */
using System.Threading.Tasks;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;

namespace Teltetec.Core.Domain.DeltaModule.Model.Messaging
{
    public interface IAudioDeviceCommandSender
    {
        bool EnableAcknowledgeRetry
        {
            set;
        }

        void SendCommand(AudioDeviceCommand command, string deviceId);
        void SendCommand(AudioDeviceCommand command, AudioDevice device);
        void SendCommand(string address, int port, AudioDeviceCommand command);

        bool Flush();

        void MessageReceived(AudioDeviceCommand message, AudioDevice device);

        Task Send(string address, int port, byte[] message);

        void StopEngine();

        void ReInit();
    }
}
