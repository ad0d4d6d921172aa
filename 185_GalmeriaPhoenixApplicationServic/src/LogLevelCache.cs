/*
 * Caches the root level from a log4net XML configuration file and answers per-level enabled checks
 * from it. The constructor subscribes to the configuration's change event and then calls
 * ResetCache. ResetCache marks the level dirty and installs a fresh lazy flag for each level. The
 * first read of a flag calls ConfigurationLogLevel, which re-reads the file under a lock,
 * re-checking the dirty flag inside it. On a change, the cache is reset before this class raises
 * its own ConfigurationChanged, so listeners see the new flags.
 */
using System.Collections.Concurrent;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Extensions.Logging;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.ApplicationService.LoggingService;

[Export(typeof(ILogLevelCache), IsSingleton = true)]
public sealed class LogLevelCache : ILogLevelCache
{
    /// <summary>
    /// Set by ResetCache and cleared only after a successful parse; while it stays true, every read
    /// of ConfigurationLogLevel reloads the file.
    /// </summary>
    private bool isDirtyCache;
    private LogLevel configurationLogLevel;
    private readonly object lockObject = new();
    /// <summary>
    /// Holds entries only for Trace through Critical, so IsEnabled(LogLevel.None) throws
    /// KeyNotFoundException from the indexer.
    /// </summary>
    private readonly ConcurrentDictionary<LogLevel, Lazy<bool>> levelEnableDictionary = new();
    private readonly string log4NetConfigurationPath;
    private readonly ILoggingConfiguration loggingConfiguration;

    [ImportingConstructor]
    public LogLevelCache(ILoggingConfiguration loggingConfiguration,
        ILoggingConfigurationProvider loggingConfigurationProvider)
    {
        // The provider is dereferenced here, so it must be non-null even though a null
        // configuration is tolerated below.
        log4NetConfigurationPath = loggingConfigurationProvider.Log4NetConfigurationPath;
        
        this.loggingConfiguration = loggingConfiguration ??
                                    new LoggingConfiguration(new LoggingConfigurationProvider());
        this.loggingConfiguration.ConfigurationChanged += OnConfigurationChanged;

        // Initialize configuration to cache first time.
        ResetCache();
    }

    public LogLevel ConfigurationLogLevel
    {
        get
        {
            if (isDirtyCache)
            {
                lock (lockObject)
                {
                    if (isDirtyCache)
                    {
                        try
                        {
                            string levelStr;
                            using (XmlReader reader = XmlReader.Create(log4NetConfigurationPath))
                            {
                                var doc = new XPathDocument(reader);
                                var nav = doc.CreateNavigator();
                                // If the element is missing, node is null and the next line
                                // throws; the catch below turns that into Debug.
                                var node = nav.SelectSingleNode("configuration/log4net/root/level");
                                levelStr = node.GetAttribute(@"value", "");
                            }

                            // log4net spells the lowest level "ALL", which has no LogLevel name,
                            // so it maps to Trace; "INFO", "WARN" and "FATAL" map to Information,
                            // Warning and Critical; other names must match a LogLevel member,
                            // ignoring case.
                            configurationLogLevel = string.Compare(levelStr, "ALL", true) == 0
                                ? LogLevel.Trace
                                : string.Compare(levelStr, "INFO", true) == 0
                                ? LogLevel.Information
                                : string.Compare(levelStr, "WARN", true) == 0
                                ? LogLevel.Warning
                                : string.Compare(levelStr, "FATAL", true) == 0
                                ? LogLevel.Critical
                                : (LogLevel)Enum.Parse(typeof(LogLevel), levelStr, true);
                            isDirtyCache = false;
                        }
                        catch
                        {
                            // Any failure, such as a missing file, a missing element or an unknown
                            // level name, yields Debug without storing it. The dirty flag stays
                            // set, so the next read retries the file.
                            return LogLevel.Debug;
                        }
                    }
                }
            }

            return configurationLogLevel;
        }
    }

    public bool IsEnabled(LogLevel level)
    {
        // For example, with the file level at Warning (3), IsEnabled(Error) evaluates 4 >= 3 and
        // gives true, while IsEnabled(Debug) evaluates 1 >= 3 and gives false.
        return levelEnableDictionary[level].Value;
    }

    public event EventHandler ConfigurationChanged;

    public void ResetCache()
    {
        isDirtyCache = true;
        // Each flag compares LogLevel's integer order (Trace 0 to Critical 5) with the configured
        // level. PublicationOnly lets racing first callers each run the factory, and the first
        // result stored wins. Once computed, a flag keeps its value, even one based on the Debug
        // fallback, until the next ResetCache.
        levelEnableDictionary[LogLevel.Trace] =
            new Lazy<bool>(() => 0 >= (int)ConfigurationLogLevel, LazyThreadSafetyMode.PublicationOnly);
        levelEnableDictionary[LogLevel.Debug] =
            new Lazy<bool>(() => 1 >= (int)ConfigurationLogLevel, LazyThreadSafetyMode.PublicationOnly);
        levelEnableDictionary[LogLevel.Information] =
            new Lazy<bool>(() => 2 >= (int)ConfigurationLogLevel, LazyThreadSafetyMode.PublicationOnly);
        levelEnableDictionary[LogLevel.Warning] =
            new Lazy<bool>(() => 3 >= (int)ConfigurationLogLevel, LazyThreadSafetyMode.PublicationOnly);
        levelEnableDictionary[LogLevel.Error] =
            new Lazy<bool>(() => 4 >= (int)ConfigurationLogLevel, LazyThreadSafetyMode.PublicationOnly);
        levelEnableDictionary[LogLevel.Critical] =
            new Lazy<bool>(() => 5 >= (int)ConfigurationLogLevel, LazyThreadSafetyMode.PublicationOnly);
    }

    private void OnConfigurationChanged(object sender, EventArgs e)
    {
        ResetCache();
        // Raised only after ResetCache, with this cache as sender, so handlers that query
        // IsEnabled get fresh flags.
        ConfigurationChanged?.Invoke(this, new EventArgs());
    }

    public void Dispose()
    {
        // Disposes whichever configuration is held, the injected one or the default made in the
        // constructor.
        loggingConfiguration?.Dispose();
    }
}
