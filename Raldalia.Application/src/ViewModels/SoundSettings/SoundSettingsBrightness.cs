/*
 * Defines five display brightness levels from off to highest, with IDs "0" to "4" and empty
 * descriptions. FromValue maps a level string back to its preset by list position. Presets builds
 * a new list on each read, so callers get independent objects and the order must keep matching the
 * IDs.
 */
using System.Collections.Generic;
using Raldalia.Core.Domain.Strings;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class BrightnessSetting : SoundSetting
    {
        /// <summary>
        /// For example, "3" returns Presets[3], the high entry. "5", "" or null go to default and
        /// yield an unnamed placeholder.
        /// </summary>
        public static BrightnessSetting FromValue(string brightness)
        {
            switch (brightness)
            {
                case "0":
                    return BrightnessSettings.Presets[0];

                case "1":
                    return BrightnessSettings.Presets[1];

                case "2":
                    return BrightnessSettings.Presets[2];

                case "3":
                    return BrightnessSettings.Presets[3];

                case "4":
                    return BrightnessSettings.Presets[4];

                default:
                    // The placeholder has no ID and matches none of the five levels.
                    return new BrightnessSetting { Name = string.Empty, Description = string.Empty };
            }
        }
    }

    public static class BrightnessSettings
    {
        /// <summary>
        /// Entries must stay in ID order, because FromValue indexes this list by position.
        /// </summary>
        public static List<BrightnessSetting> Presets
        {
            get
            {
                return new List<BrightnessSetting>
                {
                    new BrightnessSetting
                    {
                        ID = "0",
                        Name = Translation.speaker_settings_brightness_off,
                        Description = string.Empty
                    },

                    new BrightnessSetting
                    {
                        ID = "1",
                        Name = Translation.speaker_settings_brightness_low,
                        Description = string.Empty
                    },

                    new BrightnessSetting
                    {
                        ID = "2",
                        Name = Translation.speaker_settings_brightness_medium,
                        Description = string.Empty
                    },

                    new BrightnessSetting
                    {
                        ID = "3",
                        Name = Translation.speaker_settings_brightness_high,
                        Description = string.Empty
                    },

                    new BrightnessSetting
                    {
                        ID = "4",
                        Name = Translation.speaker_settings_brightness_highest,
                        Description = string.Empty
                    }
                };
            }
        }
    }
    
}
