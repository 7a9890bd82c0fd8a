/*
 * Replaces HTML anchor tags with their inner text. For each absolute href, it records the start
 * and end offsets of that text in the returned string; a repeated href keeps only the last
 * offsets.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Raldalia.Core.Domain.Strings
{
    public static class StringUtilities
    {
        public static string Linkify(string input, out Dictionary<string, int[]> links)
        {
            int end = 0;
            links = new Dictionary<string, int[]>();
                  
            foreach (Match match in Regex.Matches(input, @"\<a[^\>]+href=['""]([^'""]+)['""]\>([^\<]+)\<\/a\>", RegexOptions.IgnoreCase))
            {
                input = input.Replace(match.Groups[0].Value, match.Groups[2].Value);

                System.Uri uri;
                if (System.Uri.TryCreate(match.Groups[1].Value, System.UriKind.Absolute, out uri))
                    links[match.Groups[1].Value] = new int[] { match.Index - end, match.Index - end + match.Groups[2].Value.Length };

                // Adds up the characters removed so far, so later offsets shift back. Example: for
                // x<a href='u'>ab</a>, the text "ab" gets offsets 1 to 3.
                end += match.Length - match.Groups[2].Value.Length;
            }

            return input;
        }
    }
}
