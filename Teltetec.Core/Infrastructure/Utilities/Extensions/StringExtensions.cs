// Replaces the maker's missing Teltetec.Core.Infrastructure.Utilities.Extensions string helpers.
using System.Text;

namespace Teltetec.Core.Infrastructure.Utilities.Extensions
{
    /// <summary>
    /// String helpers.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Makes text safe to log: printable ASCII stays, anything else becomes <c>\xNN</c>
        /// (or <c>\uNNNN</c> above 0xFF). Null stays null.
        /// </summary>
        public static string AsciiSafe(this string text)
        {
            if (text == null)
            {
                return null;
            }
            var builder = new StringBuilder(text.Length);
            foreach (var c in text)
            {
                if (c >= 0x20 && c < 0x7F)
                {
                    builder.Append(c);
                }
                else
                {
                    builder.Append(c <= 0xFF ? $"\\x{(int)c:X2}" : $"\\u{(int)c:X4}");
                }
            }
            return builder.ToString();
        }
    }
}
