/*
 * Resolves the log4net configuration file path lazily and caches it per instance; the export is
 * not a singleton, so each importer may resolve it separately.
 */
using System.Configuration;
using System.IO;
using System.Linq;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    [Export(typeof(ILoggingConfigurationProvider), IsSingleton = false)]
    public class LoggingConfigurationProvider : ILoggingConfigurationProvider
    {
        private string configurationFilePath;

        public string Log4NetConfigurationPath
        {
            get
            {
                if (string.IsNullOrEmpty(this.configurationFilePath))
                {
                    // First choice is the Log4NetConfiguration app setting.
                    this.configurationFilePath = ConfigurationManager.AppSettings["Log4NetConfiguration"];
                    if (!File.Exists(this.configurationFilePath))
                    {
                        // If this does not exist, try one of these
                        var logging = Path.GetDirectoryName(typeof(LoggingConfigurationProvider).Assembly.Location);
                        // With no setting, takes the alphabetically first *.log4net file beside
                        // this assembly, e.g. a.log4net before b.log4net; a setting that doesn't
                        // exist as given is retried relative to the assembly directory.
                        var file = string.IsNullOrEmpty(this.configurationFilePath) 
                            ? Directory.GetFiles(logging, "*.log4net").OrderBy(f => f).FirstOrDefault()
                            : this.configurationFilePath;
                        if (!string.IsNullOrEmpty(file))
                        {
                            // Path.Combine returns file unchanged when it is already rooted, as
                            // GetFiles results are here.
                            this.configurationFilePath = Path.Combine(logging, file);
                        }
                    }
                }

                // May be null or a path that wasn't found; an empty result is looked up again on
                // the next read.
                return this.configurationFilePath;
            }
        }
    }
}
