using System.Collections.Generic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Normalizes Japanese date and number separators. Middle dots become '/', so a value such as
    /// "2024・01・05" can parse as a date.
    /// </summary>
    [Export(typeof(IInputConverter), IsSingleton = true)]
    public class SeparatorConverter : IInputConverter
    {
        private readonly IDictionary<char, string> separatorsDictionary = new Dictionary<char, string>
        {
            // Minus sence.
            { '-', "-" }, /* HYPHEN-MINUS, use by default on keyboard */
            { 'ー', "-" }, /* Katakana-Hiragana Prolonged Sound Mark, full-width */
            { '－', "-" }, /* full-width hyphen-minus */
            { 'ｰ', "-" }, /* KATAKANA-HIRAGANA PROLONGED SOUND MARK  */

            // Slash sense.
            { '/', "/" }, /* SOLIDUS, use by default on keyboard */
            { '・', "/" }, /* Katakana-Hiragana Middle Dot, full-width */
            { '／', "/" }, /* Fullwidth Solidus */
            { '･', "/" }, /* KATAKANA MIDDLE DOT */

            // Dot sense.
            { '.', "." },
            { '。', "." }, /* Ideographic Full Stop, "kuten", full-width */
            { '．', "." }, /* Fullwidth Full Stop */
            { '｡', "." }, /* Halfwidth Ideographic Full Stop */
        };

        private const string Slash = "/";
        private const string Dot = ".";
        private const string Minus = "-";

        /// <summary>
        /// Only characters listed in the dictionary are accepted, which keeps the indexer in
        /// Convert from throwing.
        /// </summary>
        public bool CanConvert(char character) => separatorsDictionary.ContainsKey(character);

        public string Convert(char character) => separatorsDictionary[character];
    }
}
