/*
 * Turns a WireLength into its digit text for display.
 */
namespace Galmeria.Phoenix.BusinessLogic
{
    public static class WireLengthExtensions
    {
        public static string ToFriendlyString(this WireLength wireLength, string fallbackValue = null)
        {
            switch (wireLength)
            {
                case WireLength.Zero:
                    return "0";
                case WireLength.One:
                    return "1";
                case WireLength.Two:
                    return "2";
                case WireLength.Three:
                    return "3";
                case WireLength.Four:
                    return "4";
                case WireLength.Five:
                    return "5";
                default:
                    // Any other value, NotAvailable included, gives the fallback, or an empty
                    // string when no fallback is passed.
                    return fallbackValue ?? string.Empty;
            }
        }
    }
}
