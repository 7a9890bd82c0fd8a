/*
 * A bindable item for one sound setting, with plain ID, name, description and value properties. Of
 * these members, only Selected raises change notifications.
 */
#region Using

using MvvmCross.Core.ViewModels;

#endregion

namespace Raldalia.Application.ViewModels.SoundSettings
{
    public class SoundSetting : MvxNotifyPropertyChanged
    {
        private bool _selected;

        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Value { get; set; }

        public bool Selected
        {
            get { return _selected; }
            set
            {
                SetProperty(ref _selected, value);
                // Raised after every Selected assignment, even when the value did not change.
                // Bindings that use the item itself through Self then re-evaluate.
                RaisePropertyChanged(() => Self);
            }
        }

        public SoundSetting Self { get { return this; } }
    }
}
