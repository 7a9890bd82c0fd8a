// Stands in for the maker's missing Teltetec.Core.Domain.Account.Model.NameUtils.

namespace Teltetec.Core.Domain.Account.Model
{
    /// <summary>
    /// Splits a full name typed by the user into first and last names and joins them back.
    /// </summary>
    public static class NameUtils
    {
        /// <summary>
        /// Joins the non-empty parts with a space; null when both parts are empty.
        /// </summary>
        public static string GetNameFromFirstLastNames(string firstName, string lastName)
        {
            var first = firstName?.Trim();
            var last = lastName?.Trim();
            if (string.IsNullOrEmpty(first))
                return string.IsNullOrEmpty(last) ? null : last;
            return string.IsNullOrEmpty(last) ? first : $"{first} {last}";
        }

        /// <summary>
        /// The part before the first space; null when the name is empty.
        /// </summary>
        public static string GetFirstNameFromName(string fullName)
        {
            var name = fullName?.Trim();
            if (string.IsNullOrEmpty(name))
                return null;
            var space = name.IndexOf(' ');
            return space < 0 ? name : name.Substring(0, space);
        }

        /// <summary>
        /// Everything after the first space; null when there is no second part.
        /// </summary>
        public static string GetLastNameFromName(string fullName)
        {
            var name = fullName?.Trim();
            var space = name?.IndexOf(' ') ?? -1;
            if (space < 0)
                return null;
            var last = name.Substring(space + 1).Trim();
            return last.Length == 0 ? null : last;
        }
    }
}
