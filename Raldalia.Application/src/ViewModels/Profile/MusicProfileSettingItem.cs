/*
 * Settings row of the MusicProfile type that carries the user's genre affinity list for display,
 * with an empty title and the given command.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Raldalia.Application.ViewModels.SoundSettings;
using Raldalia.Core.Domain.Personalisation.Model;

namespace Raldalia.Application.ViewModels.Profile
{
    public class MusicProfileSettingItem:SettingsItem
    {
        public MusicProfileSettingItem(List<UserTasteGenreAffinity> userTasteGenres, ICommand command) : base(String.Empty, null, command)
        {
            SettingType = SettingsItemType.MusicProfile;
            UserTasteGenres = userTasteGenres;
        }

        public List<UserTasteGenreAffinity> UserTasteGenres { get; private set; }
    }
}
