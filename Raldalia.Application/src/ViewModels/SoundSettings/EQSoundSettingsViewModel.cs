/*
 * Defines three equaliser presets, music, movie and speech, with IDs "0", "1" and "2", and maps an
 * ID string back to its preset. FromId picks presets by list position, so the list order must keep
 * matching the IDs. Any other ID gives a placeholder with empty Name and Description.
 */
using System.Collections.Generic;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Domain.DeltaModule.Model;
using Raldalia.Core.Domain.Strings;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands;
using MvvmCross.Plugins.Messenger;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class EQSoundSetting : SoundSetting
    {
        /// <summary>
        /// For example, "1" returns Presets[1], the movie entry. null, "" or "5" fall to default,
        /// because a switch on a null string takes the default branch.
        /// </summary>
        public static EQSoundSetting FromId(string id)
        {
            switch (id)
            {
                case "0":
                    return EQSoundSettings.Presets[0];
                
                case "1":
                    return EQSoundSettings.Presets[1];

                case "2":
                    return EQSoundSettings.Presets[2];

                default:
                    // The placeholder gets no ID, and it is not one of the presets.
                    return new EQSoundSetting{Name = string.Empty, Description = string.Empty};
            }
        }
    }

    public static class EQSoundSettings
    {
        /// <summary>
        /// Each read creates a new list and new objects, so FromId hands out a fresh instance per
        /// call.
        /// </summary>
        public static List<EQSoundSetting> Presets
        {
            get
            {
                return new List<EQSoundSetting>
                {
                    new EQSoundSetting
                    {
                        ID = "0",
                        Name = Translation.speaker_settings_eq_music,
                        Description = Translation.speaker_settings_eq_music_description
                    },

                    new EQSoundSetting
                    {
                        ID = "1",
                        Name = Translation.speaker_settings_eq_movie,
                        Description = Translation.speaker_settings_eq_movie_description
                    },

                    new EQSoundSetting
                    {
                        ID = "2",
                        Name = Translation.speaker_settings_eq_speech,
                        Description = Translation.speaker_settings_eq_speech_description
                    }
                };
            }
        }
    }
}
