/*
 * Supplies the fixed trace log file name and the trace line capacity. The capacity is 5000 by
 * default, or the TraceLogLineCount app setting clamped to 0–20000, so 30000 becomes 20000 and -5
 * becomes 0.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System;
    using System.Configuration;
    using System.Linq;

    public class TraceLogConfiguration : ITraceLogConfiguration
    {
        public string TraceLogFilename => "TraceLog.txt";
        public int GetLineCount()
        {
            var lineCount = 5000;
            if (ConfigurationManager.AppSettings.AllKeys.Contains("TraceLogLineCount") && int.TryParse(ConfigurationManager.AppSettings["TraceLogLineCount"], out var configLineCount))
            {
                lineCount = Math.Max(Math.Min(20000, configLineCount), 0);
            }

            return lineCount;
        }
    }
}
