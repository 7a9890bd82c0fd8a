/*
 * Lifecycle controls for device registration: Initialise, Pause and Resume.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public interface IAudioDeviceRegister
    {
        void Initialise();
        void Pause();
        void Resume();
    }
}
