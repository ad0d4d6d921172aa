/*
 * Adds or strips a fixed prefix so that a fitting session id and its prefixed session id can be
 * converted in both directions.
 */
namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal static class SessionIdConverter
    {
        const string ClfsSessionPrefix = "Clfs.";

        public static string GetClfsSessionId(this string fittingSessionId) => ClfsSessionPrefix + fittingSessionId;

        public static string GetFittingSessionId(string clfsSessionId)
        {
            // For example, "Clfs.42" gives index 0 + 5 = 5, so the method returns "42".
            var index = clfsSessionId.IndexOf(ClfsSessionPrefix, System.StringComparison.InvariantCulture) +
                        ClfsSessionPrefix.Length;
            return clfsSessionId[index..];
        }
    }
}
