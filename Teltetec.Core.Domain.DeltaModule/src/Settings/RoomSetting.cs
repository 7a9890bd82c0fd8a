/*
 * Represents a named room option with a description and a Current flag that raises change
 * notifications. Equality compares only ID.
 */
using MvvmCross.Core.ViewModels;

namespace Teltetec.Core.Domain.DeltaModule.Model.Settings
{
    public class RoomSetting : MvxNotifyPropertyChanged, System.IEquatable<RoomSetting>
    {
        private bool _current;

        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Computed on each read from Name and Description and joined by " - ".
        /// </summary>
        public string NameAndDescription => $"{Name} - {Description}";

        public bool Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value); }
        }

        public bool Equals(RoomSetting other)
        {
            // A null other gives false; ID must be non-null or this throws.
            return ID.Equals(other?.ID);
        }
    }
}
