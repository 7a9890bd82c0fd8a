// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.IMobileCountryMapping / MobileCountryMapping.
using System;
using System.Collections.Generic;

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// Supplies the country list of the dialling-code picker.
    /// </summary>
    public interface IMobileCountryMapping
    {
        /// <summary>
        /// Country name to international dialling code ("+44"), sorted by country name.
        /// </summary>
        IDictionary<string, string> GetMapping();
    }

    /// <summary>
    /// Country to dialling code, from a static table of ITU-T E.164 country calling codes.
    /// </summary>
    public class MobileCountryMapping : IMobileCountryMapping
    {
        /// <summary>
        /// Country name, ITU country calling code.
        /// </summary>
        private static readonly string[,] _table =
        {
            { "Argentina", "54" }, { "Australia", "61" }, { "Austria", "43" }, { "Belgium", "32" },
            { "Brazil", "55" }, { "Bulgaria", "359" }, { "Canada", "1" }, { "Chile", "56" },
            { "China", "86" }, { "Colombia", "57" }, { "Croatia", "385" }, { "Cyprus", "357" },
            { "Czech Republic", "420" }, { "Denmark", "45" }, { "Egypt", "20" }, { "Estonia", "372" },
            { "Finland", "358" }, { "France", "33" }, { "Germany", "49" }, { "Greece", "30" },
            { "Hong Kong", "852" }, { "Hungary", "36" }, { "Iceland", "354" }, { "India", "91" },
            { "Indonesia", "62" }, { "Ireland", "353" }, { "Israel", "972" }, { "Italy", "39" },
            { "Japan", "81" }, { "Latvia", "371" }, { "Lithuania", "370" }, { "Luxembourg", "352" },
            { "Macau", "853" }, { "Malaysia", "60" }, { "Malta", "356" }, { "Mexico", "52" },
            { "Netherlands", "31" }, { "New Zealand", "64" }, { "Nigeria", "234" }, { "Norway", "47" },
            { "Philippines", "63" }, { "Poland", "48" }, { "Portugal", "351" }, { "Romania", "40" },
            { "Russia", "7" }, { "Saudi Arabia", "966" }, { "Singapore", "65" }, { "Slovakia", "421" },
            { "Slovenia", "386" }, { "South Africa", "27" }, { "South Korea", "82" }, { "Spain", "34" },
            { "Sweden", "46" }, { "Switzerland", "41" }, { "Taiwan", "886" }, { "Thailand", "66" },
            { "Turkey", "90" }, { "Ukraine", "380" }, { "United Arab Emirates", "971" },
            { "United Kingdom", "44" }, { "United States", "1" }, { "Vietnam", "84" }
        };

        /// <inheritdoc />
        public IDictionary<string, string> GetMapping()
        {
            var mapping = new SortedDictionary<string, string>(StringComparer.Ordinal);
            for (var i = 0; i < _table.GetLength(0); i++)
                mapping[_table[i, 0]] = "+" + _table[i, 1];
            return mapping;
        }
    }
}
