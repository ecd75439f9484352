/*
 * String helpers: one splits text into pieces while keeping each delimiter as its own
 * one-character piece, the other strips control characters.
 */
using System.Collections.Generic;
using System.Linq;

namespace Veldalin.Vdc.Utilities
{
    public static class StringExtensions
    {
        public static IList<string> SplitAndKeepDelimiters(this string s, params char[] delimiters)
        {
            var parts = new List<string>();
            // Null or empty input gives an empty list.
            if (!string.IsNullOrEmpty(s))
            {
                int iFirst = 0;
                do
                {
                    int iLast = s.IndexOfAny(delimiters, iFirst);
                    if (iLast >= 0)
                    {
                        // E.g. "a,,b" split on ',' gives "a", ",", ",", "b": adjacent delimiters
                        // add no empty piece between them.
                        if (iLast > iFirst)
                            parts.Add(s.Substring(iFirst, iLast - iFirst));     //part before the delimiter
                        parts.Add(new string(s[iLast], 1));//the delimiter
                        iFirst = iLast + 1;
                        continue;
                    }

                    //No delimiters were found, but at least one character remains. Add the rest and stop.
                    parts.Add(s.Substring(iFirst, s.Length - iFirst));
                    break;

                } while (iFirst < s.Length);
            }

            return parts;
        }

        public static string RemoveControlCharacters(this string input)
        {
            // Null, empty or whitespace-only input returns an empty string, so plain spaces alone
            // are not kept even though they are not control characters.
            if (string.IsNullOrWhiteSpace(input))
            {
                return string.Empty;
            }

            var characters = input.Where(character => !char.IsControl(character));
            return new string(characters.ToArray());
        }
    }
}
