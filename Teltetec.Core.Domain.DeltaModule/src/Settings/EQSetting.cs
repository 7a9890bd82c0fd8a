/*
 * Represents a named EQ option with a description and a Current flag that raises change
 * notifications. Equality compares only ID.
 */
using MvvmCross.Core.ViewModels;

namespace Teltetec.Core.Domain.DeltaModule.Model.Settings
{
    public class EQSetting : MvxNotifyPropertyChanged, System.IEquatable<EQSetting>
    {
        private bool _current;

        public string ID { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Read-only and computed on each access, for example "Name - Description".
        /// </summary>
        public string NameAndDescription => $"{Name} - {Description}";

        public bool Current
        {
            get { return _current; }
            set { SetProperty(ref _current, value); }
        }

        public bool Equals(EQSetting other)
        {
            // A null other gives false; a null ID throws.
            return ID.Equals(other?.ID);
        }
    }
}
