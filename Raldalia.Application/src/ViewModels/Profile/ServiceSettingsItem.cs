/*
 * Settings row for one linked service. The command passed to the base is the unlink action, and
 * OpenCommand holds a separate open action. Username reads back the base SubHeader, and Id keeps
 * the service identifier for later calls.
 */
using System;
using System.Windows.Input;
using Raldalia.Application.ViewModels.SoundSettings;

namespace Raldalia.Application.ViewModels.Profile
{
    public class ServiceSettingsItem : SettingsItem
    {
        private readonly ICommand _openCommand;

        public ServiceSettingsItem(string service, string title, string name, string username, Uri icon, ICommand unlinkCommand, ICommand openCommand)
            : base(title, username, unlinkCommand)
        {
            Id = service;
            Icon = icon;
            Name = name;
            SettingType = SettingsItemType.Service;
            _openCommand = openCommand;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string Username => SubHeader;
        public bool IsSignedIn => false;
        public Uri Icon { get; private set; }

        public ICommand OpenCommand => _openCommand;
    }
}
