/*
 * Parses typed ACT text into one ActInputState and also outputs the parsed number. Empty text
 * gives EmptyScore and unparseable text gives WrongFormat. Parsed text must then match a pattern
 * of an optional sign, up to two digits and at most one decimal, and it must lie within -4 to 16
 * inclusive.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Galmeria.Phoenix.CommonUI.Support.Personalization
{
  public static class ActValueHelper
  {
    private const double MinActValue = -4;
    private const double MaxActValue = 16;

    public static ActInputState ParseAndValidate(string input, out double? actInput)
    {
      if (string.IsNullOrEmpty(input))
      {
        actInput = null;
        return ActInputState.EmptyScore;
      }

      if (TryConvertInitialActStringToDouble(input, out actInput))
      {
        if (IsInputFormatProper(input))
        {
          // A well-shaped entry such as "17" still fails here and gives OutOfRange.
          if (IsActInRange(actInput.Value))
          {
            return ActInputState.Valid;
          }

          return ActInputState.OutOfRange;
        }

        // "3,55" parses as 3.55 but has two decimals, so it gives TooManyDecimals. "123" matches
        // neither pattern, so it gives WrongFormat. actInput keeps the parsed number in both
        // cases.
        if (HasTooManyDecimals(input))
        {
          return ActInputState.TooManyDecimals;
        }

        return ActInputState.WrongFormat;
      }

      return ActInputState.WrongFormat;
    }

    private static bool TryConvertInitialActStringToDouble(string actInput, out double? act)
    {
      // The comma becomes a dot, so both separators parse under the invariant culture.
      actInput = actInput?.Replace(',', '.');

      if (double.TryParse(actInput, NumberStyles.Any, CultureInfo.InvariantCulture, out var value))
      {
        act = value;
        return true;
      }

      act = null;
      return false;
    }

    private static bool IsInputFormatProper(string input)
    {
      return Regex.IsMatch(input, @"^[-|+]?[0-9]{0,2}([.|,][0-9]?)?$");
    }

    private static bool HasTooManyDecimals(string input)
    {
      return Regex.IsMatch(input, @"^[-|+]?[0-9]{0,2}[.|,][0-9]{2,}$");
    }

    private static bool IsActInRange(double act)
    {
      return act >= MinActValue && act <= MaxActValue;
    }
  }
}
