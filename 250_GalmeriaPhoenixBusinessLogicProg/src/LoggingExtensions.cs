/*
 * Writes warnings to an ILogging sink, appending the session id and a readable summary of one or
 * two instrument configurations. Each public LogWarn overload returns without doing anything when
 * the logger is null. The overload without a key passes a newly constructed HipcConfiguration; the
 * Sideable overload prints the left key and then the right key. The private CreateLoggingMessage
 * variants build the text, and GetInstrumentKeyString renders each key's model, style, power
 * level, battery size and hardware capabilities.
 */
using System.Globalization;
using System.Linq;
using System.Text;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal static class LoggingExtensions
    {
        public static void LogWarn(this ILogging logging, string warnMsg, string sessionId, HipcConfiguration instrumentKey)
        {
            if (logging == null)
            {
                return;
            }

            logging.Warn(CreateLoggingMessage(warnMsg, sessionId, instrumentKey));
        }

        public static void LogWarn(this ILogging logging, string warnMsg, string sessionId = null)
        {
            if (logging == null)
            {
                return;
            }

            // A freshly constructed key still produces the instrument section; that section is
            // either the field list or the placeholder, depending on whether its Properties is
            // null.
            logging.LogWarn(warnMsg, sessionId, new HipcConfiguration());
        }

        public static void LogWarn(this ILogging logging, string warnMsg, string sessionId, Sideable<HipcConfiguration> instrumentKeys)
        {
            if (logging == null)
            {
                return;
            }

            logging.Warn(CreateLoggingMessage(warnMsg, sessionId, instrumentKeys));
        }

        private static string CreateLoggingMessage(string body, string sessionId, HipcConfiguration instrumentKey)
        {
            // StringBuilder(body) adds no newline, so the session line follows the body text
            // directly; a null sessionId formats as an empty value after "Session id: ".
            var logMsg = new StringBuilder(body);
            logMsg.AppendLine(string.Format(CultureInfo.InvariantCulture, "Session id: {0}", sessionId));
            logMsg.AppendLine("HipcConfiguration: ");
            logMsg.AppendLine(GetInstrumentKeyString(instrumentKey));
            return logMsg.ToString();
        }

        private static string CreateLoggingMessage(string body, string sessionId, Sideable<HipcConfiguration> instrumentKeys)
        {
            var logMsg = new StringBuilder(body);
            logMsg.AppendLine(string.Format(CultureInfo.InvariantCulture, "Session id: {0}", sessionId));
            logMsg.AppendLine("HipcConfiguration: ");
            // Each side becomes its own block, left first, so a missing side shows its own
            // placeholder line.
            logMsg.AppendLine(GetInstrumentKeyString(instrumentKeys.Left));
            logMsg.AppendLine(GetInstrumentKeyString(instrumentKeys.Right));
            return logMsg.ToString();
        }

        private static string GetInstrumentKeyString(HipcConfiguration hiKey)
        {
            // A null key, or a key whose Properties is null, yields a single placeholder line in
            // place of the field list.
            if (hiKey?.Properties == null)
            {
                return "No instrument defined!";
            }

            var instrumentKeyString = new StringBuilder();
            // Each missing field falls back to its own placeholder text through ??, so the four
            // lines always appear.
            instrumentKeyString.AppendLine(string.Format(CultureInfo.InvariantCulture, "PRODUCT MODEL: {0}", hiKey.ProductModel() ?? "No product model"));
            instrumentKeyString.AppendLine(string.Format(CultureInfo.InvariantCulture, "STYLE: {0}", hiKey.Style() ?? "No style"));
            instrumentKeyString.AppendLine(string.Format(CultureInfo.InvariantCulture, "POWER LEVEL: {0}", hiKey.FittingLevel() ?? "No power level"));
            instrumentKeyString.AppendLine(string.Format(CultureInfo.InvariantCulture, "BATTERY LEVEL: {0}", hiKey.BatterySize() ?? "No battery size"));
            instrumentKeyString.AppendLine("HARDWARE CAPABILITIES:");

            // Only StringProperty entries whose names start with "HIPC.HardwareCapability" are
            // listed; StartsWith without a comparison argument is case-sensitive and uses the
            // current culture.
            var hardwareCapabilities = hiKey.Properties.OfType<StringProperty>().Where(p => p.Name.StartsWith("HIPC.HardwareCapability")).ToArray();

            // When no capability matches, an explicit placeholder line is printed, so an empty
            // list still shows under the heading.
            if (hardwareCapabilities.Any())
            {
                foreach (var hardwareCapability in hardwareCapabilities)
                {
                    instrumentKeyString.AppendLine("- " + hardwareCapability.Name + "=" + hardwareCapability.Value);
                }
            }
            else
            {
                instrumentKeyString.AppendLine("- the list is empty");
            }

            return instrumentKeyString.ToString();
        }
    }
}
