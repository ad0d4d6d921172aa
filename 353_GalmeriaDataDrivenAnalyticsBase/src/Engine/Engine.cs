/*
 * Stores analytics events on disk as JSON lines. FileCacheConfigurationHandler turns the
 * configuration into a cache directory, a byte limit and one file name per country. After
 * Configure, FileAnalyticsOrchestrator wraps each event in an envelope of application,
 * installation and privacy data. It then checks the country's file against the limit and appends
 * the line under a lock. EventSerialNumbers hands out a counter per event name, and
 * JsonFileStorage loads and saves a single value as a JSON file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;

namespace Galmeria.DataDriven.Analytics.Engine
{
    /// <summary>Running serial number of each event name, kept across application runs.</summary>
    public sealed class EventSerialNumbers
    {
        public Dictionary<string, long> Numbers { get; set; } = new Dictionary<string, long>();

        /// <summary>
        /// A name never seen reads as 0 from TryGetValue, so its first number is 1; a name stored
        /// at 41 becomes 42 and 42 is returned.
        /// </summary>
        public long Next(string eventName)
        {
            Numbers.TryGetValue(eventName, out var last);
            Numbers[eventName] = last + 1;
            return last + 1;
        }
    }

    public interface IFileStorage<T>
    {
        T Load();

        void Save(T value);
    }

    /// <summary>Keeps one value as a JSON file; a missing or unreadable file loads as a new value.</summary>
    public sealed class JsonFileStorage<T> : IFileStorage<T> where T : new()
    {
        private readonly string path;

        public JsonFileStorage(string path)
        {
            this.path = path;
        }

        public T Load()
        {
            try
            {
                // A file holding the JSON literal null deserializes to null and is replaced by a
                // new value; only JsonException is caught, so file access errors reach the caller.
                return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path)) ?? new T() : new T();
            }
            catch (JsonException)
            {
                return new T();
            }
        }

        public void Save(T value)
        {
            File.WriteAllText(path, JsonSerializer.Serialize(value));
        }
    }

    /// <summary>The event cache on disk: its directory, its size limit and the file per target country.</summary>
    public interface IFileCacheConfigurationHandler
    {
        void Configure(AnalyticsConfiguration configuration);

        string CacheDirectory { get; }

        long MaxTotalBytes { get; }

        bool Compressed { get; }

        string EventsFile(string targetCountry);
    }

    public sealed class FileCacheConfigurationHandler : IFileCacheConfigurationHandler
    {
        public void Configure(AnalyticsConfiguration configuration)
        {
            // Thrown before any property is set, so a failed Configure leaves the earlier values
            // in place.
            if (string.IsNullOrEmpty(configuration.FilesDirectory))
            {
                throw new ArgumentException("The analytics configuration names no files directory", nameof(configuration));
            }

            CacheDirectory = configuration.FilesDirectory;
            // Cast to long before multiplying, so 4096 MiB gives 4294967296 bytes instead of
            // overflowing int; 10 MiB gives 10485760.
            MaxTotalBytes = (long)configuration.MaxTotalFileSizeInMiB * 1024 * 1024;
            Compressed = configuration.EnableCompression;
            Directory.CreateDirectory(CacheDirectory);
        }

        public string CacheDirectory { get; private set; }

        public long MaxTotalBytes { get; private set; }

        public bool Compressed { get; private set; }

        public string EventsFile(string targetCountry)
        {
            // A null or empty country gives events-default.jsonl; DE gives events-de.jsonl, or
            // events-de.jsonl.gz with compression on, so both cases of a code share one file.
            var country = string.IsNullOrEmpty(targetCountry) ? "default" : targetCountry.ToLowerInvariant();
            return Path.Combine(CacheDirectory, $"events-{country}.jsonl" + (Compressed ? ".gz" : string.Empty));
        }
    }

    /// <summary>Takes each accepted event and records it for sending.</summary>
    public interface IAnalyticsOrchestrator
    {
        void Configure(AnalyticsConfiguration configuration, IFileCacheConfigurationHandler cache, ISettingsProvider settings, string machineId);

        void Record(EventBase analyticsEvent, string targetCountry, long serialNumber);
    }

    /// <summary>
    /// Appends each event as one JSON line (an envelope with the event's data) to the target
    /// country's cache file, as a gzip member when compression is on; once the cache reaches its
    /// size limit further events are dropped and logged.
    /// </summary>
    public sealed class FileAnalyticsOrchestrator : IAnalyticsOrchestrator
    {
        private readonly ILoggingFacility log;
        private readonly object gate = new object();
        private AnalyticsConfiguration configuration;
        private IFileCacheConfigurationHandler cache;
        private ISettingsProvider settings;
        private string machineId;

        public FileAnalyticsOrchestrator(ILoggingFacility log)
        {
            this.log = log;
        }

        /// <summary>
        /// Must run before Record, because Record reads cache and Envelope reads configuration;
        /// settings alone is read with ?. and may stay null.
        /// </summary>
        public void Configure(AnalyticsConfiguration configuration, IFileCacheConfigurationHandler cache, ISettingsProvider settings, string machineId)
        {
            this.configuration = configuration;
            this.cache = cache;
            this.settings = settings;
            this.machineId = machineId;
        }

        public void Record(EventBase analyticsEvent, string targetCountry, long serialNumber)
        {
            // The envelope is built and encoded outside the lock; only the size check and the
            // append are serialized, so two events can't both pass the check against the same file
            // size.
            var line = Encoding.UTF8.GetBytes(Envelope(analyticsEvent, targetCountry, serialNumber).ToJsonString() + "\n");
            lock (gate)
            {
                var file = cache.EventsFile(targetCountry);
                // A missing file counts as 0 bytes.
                var size = File.Exists(file) ? new FileInfo(file).Length : 0;
                // The limit is compared with this country's file alone. With a limit of 1048576
                // bytes, a 1048500-byte file plus a 100-byte line gives 1048600, so the event is
                // dropped; a sum exactly at the limit is still written.
                if (size + line.Length > cache.MaxTotalBytes)
                {
                    log.Log(LogLevel.Warning, $"Analytics cache {file} is full; {analyticsEvent.EventName} dropped");
                    return;
                }

                using (var stream = new FileStream(file, FileMode.Append, FileAccess.Write))
                {
                    // Each event gets its own GZipStream, whose disposal completes one gzip
                    // member, so a compressed file is a run of members, one per line.
                    if (cache.Compressed)
                    {
                        using (var gzip = new GZipStream(stream, CompressionLevel.Optimal))
                        {
                            gzip.Write(line, 0, line.Length);
                        }
                    }
                    else
                    {
                        stream.Write(line, 0, line.Length);
                    }
                }
            }
        }

        private JsonObject Envelope(EventBase analyticsEvent, string targetCountry, long serialNumber)
        {
            var privacy = analyticsEvent.PrivacyContext;
            var ids = configuration.ApplicationInstallationIds;
            // An anonymous event takes anonymousId; a personal one needs personalId, whose .Value
            // throws InvalidOperationException when it is null. The data node serializes the event
            // by its runtime type, so a subclass's public properties are included and the
            // JsonIgnore PrivacyContext is not. A null settings leaves its two keys null.
            return new JsonObject
            {
                ["name"] = analyticsEvent.EventName,
                ["version"] = analyticsEvent.EventVersion?.ToString(),
                ["serialNumber"] = serialNumber,
                ["timestamp"] = analyticsEvent.Timestamp.ToString("o", CultureInfo.InvariantCulture),
                ["country"] = targetCountry,
                ["installationId"] = (privacy.IsAnonymous ? ids.anonymousId : ids.personalId.Value).ToString(),
                ["machineId"] = machineId,
                ["instrumentationKey"] = settings?.InstrumentationKey,
                ["testIdentifier"] = settings?.TestIdentifier,
                ["privacy"] = new JsonObject
                {
                    ["anonymous"] = privacy.IsAnonymous,
                    ["consentId"] = privacy.ConsentId,
                    ["consentVersion"] = privacy.ConsentVersion?.ToString(),
                    ["identity"] = privacy.Identity,
                    ["identityProvider"] = privacy.IdentityProvider
                },
                ["application"] = new JsonObject
                {
                    ["name"] = configuration.ApplicationName,
                    ["version"] = configuration.ApplicationVersion,
                    ["platform"] = configuration.ApplicationPlatform,
                    ["brand"] = configuration.BrandId,
                    ["market"] = configuration.MarketId
                },
                ["data"] = JsonSerializer.SerializeToNode(analyticsEvent, analyticsEvent.GetType())
            };
        }
    }
}
