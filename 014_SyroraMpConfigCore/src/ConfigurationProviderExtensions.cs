/*
 * Returns the text after the only hyphen in ConfigurationUpdateLevel, for example "A-7" gives "7",
 * and returns an empty string otherwise.
 */
using System;
namespace Syrora.MpConfig.Core;
internal static class ConfigurationProviderExtensions
{
    public static string GetPcsReleaseNumber(this IPcsConfigurationProvider pcsConfigurationProvider)
    {
        var parts = pcsConfigurationProvider.ConfigurationUpdateLevel?.Split('-', StringSplitOptions.None);
        // A null level, a level with no hyphen, or a level with two or more hyphens (for example
        // "A-7-1", which splits into three parts) all give "".
        if (parts == null || parts.Length != 2)
        {
            return "";
        }

        return parts[1];
    }
}
