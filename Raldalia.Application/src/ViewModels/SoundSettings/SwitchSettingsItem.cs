/*
 * A settings row shown as an on/off switch. Setting Value stores the bool and executes the row's
 * command with it. UpdateValue refreshes the switch from ValueAccessor by writing the field
 * directly, so the command does not run.
 */
using System;
using System.Windows.Input;
using MvvmCross.Core.ViewModels;
using Teltetec.Core.Domain.DeltaModule.Model;
using Teltetec.Core.Domain.DeltaModule.Model.DeviceCommands.Raldalia;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class SwitchSettingsItem : SettingsItem
    {
        public SwitchSettingsItem(string title, ICommand command)
            : base(title, string.Empty, command)
        {
            this.SettingType = SettingsItemType.Switch;
        }

        public SwitchSettingsItem(string title, System.ComponentModel.INotifyPropertyChanged origin, Func<object> valueAccessor, string propertyName, ICommand command, bool showDisclosure = false)
            : base(title, origin, valueAccessor, propertyName, command, showDisclosure)
        {
            this.SettingType = SettingsItemType.Switch;
        }

        private bool _value;

        public bool Value
        {
            get { return _value; }
            set
            {
                SetProperty(ref _value, value);
                // The command runs on every set, even when SetProperty reports that the value did
                // not change.
                this.Command?.Execute(_value);
            }
        }


        protected override void UpdateValue()
        {
            // If the accessor returns something other than a bool the cast throws, and a null
            // return throws as well.
            _value = (bool)ValueAccessor();

            RaisePropertyChanged(() => Value);
        }
    }
}
