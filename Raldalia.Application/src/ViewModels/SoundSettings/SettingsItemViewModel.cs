/*
 * Describes one row of a settings list: a title, a subheader, a command and display flags, with a
 * header variant. The second constructor ties the subheader to a property of another notifying
 * object. It reads that property through the given accessor right away and again each time the
 * named property changes.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using MvvmCross.Core.ViewModels;

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class SettingsItem : MvxNotifyPropertyChanged
    {
        private readonly INotifyPropertyChanged _origin;
        private readonly string _propertyName;

        public SettingsItem(string title, string subheader, ICommand command, bool showDisclosure = false, bool underlined = false, string data = null)
        {
            Title = title;
            SubHeader = subheader;
            Command = command;
            ShowDisclosure = showDisclosure;
            SettingType = SettingsItemType.Default;
            Underlined = underlined;
            Data = data;
        }

        public SettingsItem(string title, INotifyPropertyChanged origin, Func<object> valueAccessor, string propertyName, ICommand command,
            bool showDisclosure = false, bool underlined = false, string data = null)
            : this(title, null, command, showDisclosure, underlined, data)
        {
            _origin = origin;
            ValueAccessor = valueAccessor;
            _propertyName = propertyName;
            
            // Without both an origin and an accessor the subheader stays null, since this
            // constructor passes null to the first one.
            if (_origin != null && ValueAccessor != null)
            {
                UpdateValue();
                _origin.PropertyChanged += (sender, e) =>
                {
                    if (e.PropertyName == _propertyName)
                    {
                        UpdateValue();
                    }
                };
            }
        }

        public string Title { get; private set; }

        public string SubHeader { get; private set; }

        public ICommand Command { get; private set; }

        public bool ShowDisclosure { get; private set; }

        public SettingsItemType SettingType { get; protected set; }

        public bool Underlined { get; private set; }

        public string Data { get; private set; }

        protected Func<object> ValueAccessor { get; private set; }

        protected virtual void UpdateValue()
        {
            // The accessor's result is cast to string, so it must return a string or null; any
            // other type throws InvalidCastException.
            SubHeader = (string) ValueAccessor();
            RaisePropertyChanged("SubHeader");
        }
    }

    public class HeaderSettingsItem : SettingsItem
    {
        /// <summary>
        /// A header row has an empty subheader, no command and no disclosure arrow.
        /// </summary>
        public HeaderSettingsItem(string title) : base(title, string.Empty, null)
        {
            SettingType = SettingsItemType.Header;
        }
    }
}
