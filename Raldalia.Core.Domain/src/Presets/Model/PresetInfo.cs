/*
 * Extends a device preset with display data: images, a summary text and an edit flag. A preset
 * counts as fully populated once it has a summary. The summary is picked from translated strings
 * according to the playable's type, and only for the exact default channel type. FromDevicePreset
 * copies the identifying fields, and the edit command is created lazily on first access.
 */
using Teltetec.Core.Domain.Account.Model;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.Playables.Model;
using Teltetec.Core.Infrastructure.CoreTypes;
using MvvmCross.Core.ViewModels;
using Raldalia.Core.Domain.Strings;
using MvvmCross.Platform;
using Teltetec.Core.Domain.SearchBrowse.Model;
using Teltetec.Core.Infrastructure.Utilities.Extensions;

namespace Raldalia.Core.Domain.Presets.Model
{
    public class PresetInfo :
        DevicePreset
    {
        /// <summary>
        /// Compared exactly in this class; PresetCache compares it as a case-insensitive prefix.
        /// </summary>
        public const string DefaultChannelType = "teltetec";

        public Thumbnails Images { get; set; }
        public string SummaryText { get; set; }
        public bool IsEdit { get; set; }

        /// <summary>
        /// Depends only on SummaryText. A preset with name and images but an empty summary still
        /// counts as incomplete and is fetched again.
        /// </summary>
        public bool IsFullyPopulated
            => !string.IsNullOrEmpty(SummaryText);

        MvxCommand<PresetInfo> _editPresetCommand;
        /// <summary>
        /// Created on first access; the same instance is returned afterwards.
        /// </summary>
        public MvxCommand<PresetInfo> EditPresetCommand =>
            _editPresetCommand ?? (_editPresetCommand = new MvxCommand<PresetInfo>(DoEditPreset));

        /// <summary>
        /// Images and SummaryText are left unset, so the result is never fully populated.
        /// </summary>
        public static PresetInfo FromDevicePreset(DevicePreset devicePreset,
            bool isEdit)
            => new PresetInfo
            {
                ChannelType = devicePreset.ChannelType,
                PresetId = devicePreset.PresetId,
                StationId = devicePreset.StationId,
                StationName = devicePreset.StationName,
                IsEdit = isEdit
            };

        public void UpdateSummaryText(string presetType, string serviceName, Playable playable = null,
            string mainProfileUserId = null)
        {
            SummaryText =
                GetSummaryTextFromPresetType(ChannelType, presetType, serviceName, playable, mainProfileUserId);
        }

        private static string GetSummaryTextFromPresetType(string channelType, string presetType, string serviceName,
            Playable playable, string mainProfileUserId)
        {
            // Any other channel type, or a preset type not listed (including null), falls through
            // to an empty string.
            if (channelType == DefaultChannelType)
            {
                switch (presetType)
                {
                    case "playlist":
                        // With a service name the name is formatted into the text; an empty name
                        // uses the separate no-service string.
                        if(!string.IsNullOrEmpty(serviceName))
                        {
                            return string.Format(Translation.presets_playlist_description, serviceName);
                        }
                        else
                        {
                            return Translation.presets_playlist_description_noservice;
                        }
                        
                    case "album":
                        if (!string.IsNullOrEmpty(serviceName))
                        {
                            return string.Format(Translation.presets_album_description, serviceName);
                        }
                        else
                        {
                            return Translation.presets_album_description_noservice;
                        }

                    case "artist":
                        return Translation.presets_artist_description;

                    case "taste":
                        var extraText = string.Empty;
                        if (playable?.Parameters != null)
                        {
                            // When both modes are set, discovery wins. The result is the discovery
                            // or favourites label, or empty.
                            if (playable.Parameters.IsDiscoveryMode || playable.Parameters.IsFavouritesMode)
                            {
                                extraText = playable.Parameters.IsDiscoveryMode ?
                                    Translation.music_now_discovery : Translation.music_now_favourites;
                            }
                        }

                        // Another user's station gets their name, alone or after the mode label
                        // with ": ". A discovery station owned by someone else reads "<discovery
                        // label>: <their name>". The user's own station without a mode label gets
                        // the default subtitle.
                        if (playable.UserId != mainProfileUserId)
                        {
                            var otherName = NameUtils.GetNameFromFirstLastNames(playable.FirstName, playable.LastName);
                            extraText = extraText == string.Empty ? otherName : extraText + $": {otherName}";
                        }
                        else
                        {
                            extraText = extraText == string.Empty ? 
                            Translation.details_playme_subtitle : extraText;
                        }

                        return extraText;
                        

                    case "internetradio":
                        return Translation.presets_radio_description;
                }
            }

            return string.Empty;
        }

        private void DoEditPreset(PresetInfo presetInfo)
        {
        }
    }
}
