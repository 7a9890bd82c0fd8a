/*
 * Defines a selectable colour option with an ID, display name, background value and text colour,
 * plus a static list of presets. Options compare by ID alone, and the Current flag raises change
 * notifications for bindings.
 */
using System.Collections.Generic;
using MvvmCross.Core.ViewModels;

namespace Teltetec.Core.Domain.DeltaModule.Model.Settings
{
    public class ColourSetting : MvxNotifyPropertyChanged, System.IEquatable<ColourSetting>
    {
        private bool _current;

        public string ID { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        /// <summary>
        /// Defaults to black text, so presets that do not set TextColour keep this value.
        /// </summary>
        public string TextColour { get; set; } = "#000000";

        public bool Current
        {
            get { return _current; }
            // SetProperty raises PropertyChanged only when the value actually changes.
            set { SetProperty(ref _current, value); }
        }

        public bool Equals(ColourSetting other)
        {
            // Only ID is compared, so same-ID options with different names are equal. A null other
            // gives false, but ID must be set or this throws.
            return ID.Equals(other?.ID);
        }
    }

    public static class ColourSettings
    {
        /// <summary>
        /// Each read builds a new list of new objects. Current flags set on one read are gone on
        /// the next, so stored choices should be matched by ID.
        /// </summary>
        public static List<ColourSetting> Presets => new List<ColourSetting>
        {
            new ColourSetting{ ID = "1001", Name = "Pepper Black", Value = "#282828", TextColour = "#FFFFFF"},
            new ColourSetting{ ID = "1002", Name = "SaltyGray", Value = "#BEBEBE"},
            new ColourSetting{ ID = "1003", Name = "Steel Blue", Value = "#53606C", TextColour = "#FFFFFF"},
            new ColourSetting{ ID = "1004", Name = "Raspberry Red", Value = "#811B2E", TextColour = "#FFFFFF"},
            new ColourSetting{ ID = "1005", Name = "Almond Brown", Value = "#B1A094"},
            new ColourSetting{ ID = "1006", Name = "Icy Blue", Value = "#396394"},

            new ColourSetting{ ID = "2001", Name = "Cloudy Grey", Value = "#BFBFB7"},
            new ColourSetting{ ID = "2002", Name = "Graphite Grey", Value = "#3B3D40", TextColour = "#FFFFFF"},
            new ColourSetting{ ID = "2003", Name = "Victory Red", Value = "#AE2622", TextColour = "#FFFFFF"},
            new ColourSetting{ ID = "2004", Name = "Deep Lagoon", Value = "#427570", TextColour = "#FFFFFF"},
            new ColourSetting{ ID = "2005", Name = "Sangria", Value = "#6D0156", TextColour = "#FFFFFF"},
            new ColourSetting{ ID = "2006", Name = "Atlantic Deep", Value = "#46697E"},
            new ColourSetting{ ID = "2007", Name = "Signal", Value = "#B66436"},
        };

    }


}
