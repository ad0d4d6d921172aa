/*
 * Singleton IInputConverter export that rewrites any Unicode decimal digit, such as a full-width
 * or Arabic-Indic digit, as the matching ASCII digit.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI
{
    [Export(typeof(IInputConverter), IsSingleton = true)]
    public class DigitConverter : IInputConverter
    {
        public bool CanConvert(char character)
        {
            return char.IsDigit(character);
        }

        public string Convert(char character)
        {
            // For the full-width '３', GetNumericValue returns 3.0 and the "0" format yields "3".
            // char.IsDigit admits only decimal digits, so the value is always a single digit from
            // 0 to 9.
            return char.GetNumericValue(character).ToString("0", CultureInfo.CurrentCulture);
        }
    }
}
