/*
 * Dot-separated key helpers: Parts splits on every dot, and AsProperty pairs SplitAtLastDot's
 * first element with the full key.
 */
using Syrora.MpConfig.Core;

namespace Syrora.MpConfig.VariabilityModel;
public static class StringExtensions
{
    public static string[] Parts(this string key) => key.Split('.');
    public static string Parts(this string key, int index) => key.Split('.')[index];

    public static (string, object) AsProperty(this string property) => (property.SplitAtLastDot()[0], property);
}
