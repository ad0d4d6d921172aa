/*
 * Removes the last dot-separated segment, so "A.B.C" becomes "A.B". Null stays null, and a value
 * without any dot makes Substring throw.
 */
namespace Galmeria.Phoenix.BusinessLogic.TrimmerEngine.Transformation.Helpers
{
    public static class HardwareCapabilityHelper
    {
        public static string? GetPropertyName(string? value)
        {
            return value?
                .Substring(0, value.LastIndexOf('.'));
        }
    }
}
