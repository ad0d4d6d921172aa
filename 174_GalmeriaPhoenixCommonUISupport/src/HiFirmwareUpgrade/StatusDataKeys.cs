/*
 * Holds the icon, header and body resource keys for one status message, prefixing each given key
 * with its resource namespace.
 */
using System.Linq;

namespace Galmeria.Phoenix.CommonUI.Support.HiFirmwareUpgrade
{

    internal class StatusDataKeys
    {
        public string IconKey { get; }
        public string HeaderTextKey { get; }
        public string[] BodyTextKeys { get; }

        private const string IconPrefix = "Private.Path.FirmwareUpgrade.";
        private const string HeaderPrefix = "String.FirmwareUpgrade.";
        private const string BodyPrefix = "String.FirmwareUpgrade.";

        public StatusDataKeys(string iconKey, string headerTextKey, params string[] bodyTextKeys)
        {
            // Null or empty icon and header stay empty instead of becoming a bare prefix, while
            // body keys are always prefixed: ("Ok", "{0}HiDone", "Succeeded") gives
            // Private.Path.FirmwareUpgrade.Ok, String.FirmwareUpgrade.{0}HiDone and
            // String.FirmwareUpgrade.Succeeded.
            IconKey = string.IsNullOrEmpty(iconKey) ? string.Empty : IconPrefix + iconKey;
            HeaderTextKey =  string.IsNullOrEmpty(headerTextKey) ? string.Empty :  HeaderPrefix + headerTextKey;
            BodyTextKeys = bodyTextKeys.Select(x => BodyPrefix + x).ToArray();
        }
    }
}
