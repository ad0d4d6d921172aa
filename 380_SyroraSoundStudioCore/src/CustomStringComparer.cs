using System;
using System.Collections.Generic;
using System.Globalization;

namespace Syrora.SoundStudio
{
    /// <summary>
    /// Compares titles the way the user reads them: by the rules of a culture, optionally ignoring case and
    /// soft hyphens (the hyphenation hints in long titles).
    /// </summary>
    public sealed class CustomStringComparer : StringComparer
    {
        private const char SoftHyphen = '\u00AD';
        private readonly CompareInfo compareInfo;
        private readonly CompareOptions options;
        private readonly bool ignoreSoftHyphen;

        public CustomStringComparer(CultureInfo culture, bool ignoreCase, bool ignoreSoftHyphen = true)
        {
            compareInfo = (culture ?? CultureInfo.CurrentCulture).CompareInfo;
            options = ignoreCase ? CompareOptions.IgnoreCase : CompareOptions.None;
            this.ignoreSoftHyphen = ignoreSoftHyphen;
        }

        public override int Compare(string x, string y)
        {
            return compareInfo.Compare(Prepare(x), Prepare(y), options);
        }

        public override bool Equals(string x, string y)
        {
            return Compare(x, y) == 0;
        }

        public override int GetHashCode(string obj)
        {
            return compareInfo.GetSortKey(Prepare(obj) ?? string.Empty, options).GetHashCode();
        }

        /// <summary>
        /// Whether <paramref name="source"/> contains <paramref name="value"/>.
        /// </summary>
        public bool Contains(string source, string value)
        {
            if (source == null || value == null)
            {
                return false;
            }

            return compareInfo.IndexOf(Prepare(source), Prepare(value), options) >= 0;
        }

        private string Prepare(string text)
        {
            return ignoreSoftHyphen && text != null ? text.Replace(SoftHyphen.ToString(), string.Empty) : text;
        }
    }
}
