/*
 * Builds a file-based event storage from the analytics configuration. Each saved event becomes one
 * JSON file, gzipped when compression is on, under a subfolder per region. After every save the
 * whole folder tree is trimmed by deleting the oldest files until the total fits the configured
 * size.
 */
using System.IO.Compression;
using System.Text.Json;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;

namespace Galmeria.DataDriven.Analytics
{
    /// <summary>
    /// Stores the events as files in the configured folder, one folder per region.
    /// </summary>
    internal sealed class EventStorageFactory : IEventStorageFactory, ILoggable
    {
        private readonly Lazy<ILogging<EventStorageFactory>> logging;

        /// <summary>
        /// The logger is optional; without one, Logging is null.
        /// </summary>
        public EventStorageFactory(Lazy<ILogging<EventStorageFactory>> logging = null)
        {
            this.logging = logging;
        }

        public ILogging Logging => logging?.Value;

        public IEventStorage CreateStorageByConfiguration(AnalyticsConfiguration configuration, string country)
        {
            this.Log().Info($"Usage logging: events are stored in {configuration.FilesDirectory} for {country}");
            return new FileEventStorage(configuration.FilesDirectory, configuration.MaxTotalFileSizeInMiB, configuration.EnableCompression, country);
        }

        /// <summary>
        /// Writes each event as one JSON file (gzipped when compression is on). When the files take
        /// more room than allowed, the oldest are deleted.
        /// </summary>
        private sealed class FileEventStorage : IEventStorage
        {
            private readonly string filesDirectory;
            private readonly long maxTotalBytes;
            private readonly bool enableCompression;
            private string region;

            public FileEventStorage(string filesDirectory, int maxTotalFileSizeInMiB, bool enableCompression, string region)
            {
                this.filesDirectory = filesDirectory;
                // The 1024L factors make the product a long, so 4096 MiB gives 4,294,967,296 bytes
                // without int overflow.
                maxTotalBytes = maxTotalFileSizeInMiB * 1024L * 1024L;
                this.enableCompression = enableCompression;
                this.region = region;
            }

            public void Save<T>(T @event) where T : EventBase
            {
                // A null or empty region writes to the "default" subfolder.
                var directory = Path.Combine(filesDirectory, string.IsNullOrEmpty(region) ? "default" : region);
                Directory.CreateDirectory(directory);
                // The millisecond timestamp plus a 32-digit GUID keeps names unique for events in
                // the same millisecond, and putting the timestamp first lets the names sort by
                // time.
                var fileName = $"{@event.Timestamp:yyyyMMddHHmmssfff}_{Guid.NewGuid():N}.json" + (enableCompression ? ".gz" : string.Empty);
                // Serializing by the runtime type includes the properties of the derived event
                // class.
                var json = JsonSerializer.SerializeToUtf8Bytes(@event, @event.GetType());
                // The gzip stream is disposed before the file, so the compressed data is flushed
                // before the file closes.
                using (var file = File.Create(Path.Combine(directory, fileName)))
                using (var output = enableCompression ? new GZipStream(file, CompressionLevel.Optimal) : (Stream)file)
                {
                    output.Write(json, 0, json.Length);
                }

                RemoveOldestBeyondLimit();
            }

            /// <summary>
            /// Only saves made after this call use the new region.
            /// </summary>
            public void SetDefaultRegion(string region)
            {
                this.region = region;
            }

            public void Dispose()
            {
            }

            private void RemoveOldestBeyondLimit()
            {
                // One limit covers all regions together; files with the same write time are
                // ordered by name.
                var files = new DirectoryInfo(filesDirectory).GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).ThenBy(f => f.Name).ToList();
                var total = files.Sum(f => f.Length);
                foreach (var file in files)
                {
                    // With a limit of 10 MiB and files of 3, 4 and 5 MiB (12 in total), the 3 MiB
                    // file is deleted, leaving 9, and the loop stops. A newly written file that
                    // alone is larger than the limit is deleted as well.
                    if (total <= maxTotalBytes)
                    {
                        break;
                    }

                    total -= file.Length;
                    file.Delete();
                }
            }
        }
    }
}
