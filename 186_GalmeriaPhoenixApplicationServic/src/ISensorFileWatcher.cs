/*
 * Disposable watcher whose OnChange event uses the standard FileSystemEventHandler signature.
 */
using System;
using System.IO;

namespace Galmeria.Phoenix.ApplicationService.LoggingService
{
    public interface ISensorFileWatcher : IDisposable
    {
        event FileSystemEventHandler OnChange;
    }
}
