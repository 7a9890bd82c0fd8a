/*
 * A grouped speaker space with its own display image and a stereo-pair flag.
 */
namespace Teltetec.Core.Domain.DeltaModule.Model
{
    public class SoundSpace : AudioDeviceBase
    {
        public SoundSpace(string name, bool isStereoPair)
        {
            Name = name;
            // Keeps the text before the first underscore, so "Lounge_2" shows as "Lounge"; a name
            // without an underscore is shown whole.
            DisplayName = name.Split('_')[0];
            DisplayImage = AudioDeviceImage.SoundSpace;
            IsStereoPair = isStereoPair;
        }

        public bool IsStereoPair { get; set; }
    }
}
