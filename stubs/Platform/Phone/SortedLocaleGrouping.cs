// Stand-in for the Windows Phone 8 SDK's Microsoft.Phone.Globalization.SortedLocaleGrouping: the groups
// of a culture's jump list. No package serves it, so the culture's letters are found from its own
// collation: a–z, and each accented Latin letter that the culture sorts as a letter of its own.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Microsoft.Phone.Globalization
{
    public class SortedLocaleGrouping
    {
        private const CompareOptions SameLetter = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;
        private readonly CompareInfo compare;
        private readonly List<string> letters = new List<string>();

        public SortedLocaleGrouping(CultureInfo culture)
        {
            compare = culture.CompareInfo;
            for (char c = 'a'; c <= '\u024f'; c++)
            {
                var letter = c.ToString();
                var baseLetter = letter.Normalize(NormalizationForm.FormD)[0];
                if (!char.IsLower(c) || baseLetter < 'a' || baseLetter > 'z') continue;
                if (!letters.Any(l => compare.Compare(l, letter, SameLetter) == 0)) letters.Add(letter);
            }
            letters.Sort(compare.Compare);
            // A group for digits and signs first, one for other scripts last.
            GroupDisplayNames = new[] { "#" }.Concat(letters).Concat(new[] { "\U0001F310" }).ToList().AsReadOnly();
        }

        public IReadOnlyList<string> GroupDisplayNames { get; }

        public int GetGroupIndex(string name)
        {
            if (string.IsNullOrEmpty(name) || !char.IsLetter(name[0])) return 0;
            var first = name.Substring(0, 1);
            int index = letters.FindIndex(l => compare.Compare(l, first, SameLetter) == 0);
            return index < 0 ? GroupDisplayNames.Count - 1 : index + 1;
        }
    }
}
