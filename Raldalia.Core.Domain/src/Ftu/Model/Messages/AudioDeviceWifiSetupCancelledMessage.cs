/*
 * Empty marker message; its type alone carries the signal.
 */
namespace Raldalia.Core.Domain.Ftu.Model.Messages
{
    public class AudioDeviceWifiSetupCancelledMessage
    {
    }
}
