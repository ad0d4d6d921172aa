/*
 * Watches one file name in one directory and forwards its Created, Changed and Deleted events
 * through the single OnChange event. An optional handler given to the constructor is subscribed
 * before watching starts.
 */
namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    using System.IO;

    public sealed class SensorFileWatcher : ISensorFileWatcher
    {
        readonly FileSystemWatcher watcher;
        public SensorFileWatcher(string directory, string fileName, FileSystemEventHandler eventHandler = null)
        {
            if (eventHandler is not null)
            {
                this.OnChange += eventHandler;
            }

            this.watcher = new FileSystemWatcher { Path = directory, Filter = fileName };
            // The handler list is read when the event fires, so subscribers added after
            // construction also receive events.
            this.watcher.Created += (sender, e) => this.OnChange?.Invoke(sender, e);
            this.watcher.Changed += (sender, e) => this.OnChange?.Invoke(sender, e);
            this.watcher.Deleted += (sender, e) => this.OnChange?.Invoke(sender, e);
            this.watcher.EnableRaisingEvents = true;
        }

        public void Dispose()
        {
            this.watcher?.Dispose();
        }

        public event FileSystemEventHandler OnChange;
    }
}
