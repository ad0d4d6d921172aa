/*
 * Concrete storage that sets its logger and then initializes from the given configuration data
 * path.
 */
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.RemoteAssistance
{
    public class SQLiteHIConfigurationStorage : SQLiteHIConfigurationStorageBase
    {
        public SQLiteHIConfigurationStorage(string? configurationDataPath, ILogger<SQLiteHIConfigurationStorage> logger)
        {
            // Logger is assigned first so it is already set while Initialize runs.
            Logger = logger;
            Initialize(configurationDataPath);
        }
    }
}
