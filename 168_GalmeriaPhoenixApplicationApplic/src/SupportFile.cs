/*
 * Builds a support zip archive from the application's log files. Each log whose name does not
 * start with an excluded prefix is copied into a freshly recreated temporary folder, then added to
 * the zip, replacing any entry with the same name. The temporary folder sits beside the logs, or
 * under the user temp path if that cannot be set up. The provider's trace log is then written into
 * that folder and zipped the same way. File system steps that may meet locked files go through
 * Retry, and any exception that escapes is logged rather than rethrown.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.ApplicationCore;

[Export(typeof(ISupportFile), IsSingleton = true)]
internal class SupportFile : ISupportFile, ILoggable
{
    /// <summary>
    /// Both dependencies are optional, so Logging yields null when no logger was injected.
    /// </summary>
    private readonly Lazy<ILogging<SupportFile>>? logging;
    private readonly ILogFileProvider? logfileProvider;
    public ILogging? Logging => logging?.Value;

    /// <summary>
    /// Folder name appended both to the log directory and, as a fallback, to the user temp path.
    /// </summary>
    private readonly string tempLogDirName = "TempLogFiles";

    [ImportingConstructor]
    public SupportFile([Instance(IsOptional = true)] ILogFileProvider? logfileProvider = null,
                       [Instance(IsOptional = true)] Lazy<ILogging<SupportFile>>? logging = null)
    {
        this.logging = logging;
        this.logfileProvider = logfileProvider;
    }

    /// <inheritdoc />
    public void SaveSupportFile(string path, string[]? excludedFileNames = null)
    {
        try
        {
            string[] logPaths = logfileProvider!.GetLogFilesPaths();
            // The temporary folder location is derived from the first log path only.
            string? folderPath = SafeGetDirectoryName(logPaths);
            if (folderPath is null)
            {
                this.Log().Warn($"No log files found. Support file not generated.");
                return;
            }
            // SafeCreateFolder deletes any existing folder first, so copies left from an earlier
            // run do not remain.
            string? logfolder = SafeCreateFolder(SafeCombinedFolder(folderPath, tempLogDirName));
            if (logfolder is null)
            {
                logfolder = SafeCreateFolder(SafeCombinedFolder(Path.GetTempPath(), tempLogDirName));
                if(logfolder is null)
                {
                    this.Log().Error("Temporary log directory could not found, nor an user temporary directory could be use. Support file not generated.");
                    return;
                }
                this.Log().Warn($"Temporary log directory could not be found; Using default folder {logfolder}");
            }
            using ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Update);
            foreach (string logPath in logPaths)
            {
               
                string? logName = SafeGetFileName(logPath);
                // Exclusion is by name prefix: an excluded entry "trace" skips both "trace.log"
                // and "trace_2.log".
                if ((excludedFileNames is null) || !excludedFileNames.Any(file => logName!.StartsWith(file)))
                {
                   string? tempLogPath = SafeCombinedFolder(logfolder, logName);

                    // Try to copy the log file. If it is locked by another process, then try to copy it multiple times.
                    if(!Retry(() => { File.Copy(logPath, tempLogPath);}, $"Attempting to copy {tempLogPath}. Retrying."))
                    {
                        this.Log().Error($"File {tempLogPath} could not be copied, and it is skipped.");
                        continue;
                    }

                    // Zipping the copy rather than the live log keeps the archive consistent if
                    // logging continues meanwhile.
                    UpdateZipFile(zip, logName!, tempLogPath!);                  
                }
            }

            //Get the trace log (or diagnosis events)
            string traceFileName = logfileProvider!.GetTraceLogFileName();
            // The trace log is written into the same temporary folder so it can be zipped like the
            // other logs.
            string traceFilePath = SafeCombinedFolder(logfolder, traceFileName)!;
            if (File.Exists(traceFilePath))
            {
                File.Delete(traceFilePath);
            }
            File.WriteAllLines(traceFilePath, logfileProvider.GetTraceLog(), Encoding.UTF8);

            UpdateZipFile(zip, traceFileName, traceFilePath);
        }
        catch (Exception e)
        {
            this.Log().Error($"Creation of support file did not succeed.", e);
        }
    }

    /// <summary>
    /// Replaces an entry of the same name. The new entry is named after the file name of
    /// tempLogPath, which matches logName for both callers.
    /// </summary>
    private void UpdateZipFile(ZipArchive zip, string logName, string tempLogPath)
    {
        ZipArchiveEntry? logNameEntry = null;
        Retry(() => logNameEntry = zip.GetEntry(logName), $"Attempting to get entry name {logName}. Retrying.");
        logNameEntry?.Delete();
        if (!Retry(() => zip.CreateEntryFromFile(tempLogPath, SafeGetFileName(tempLogPath)!, CompressionLevel.Optimal), $"Attempting to create entry for file "))
        {
            this.Log().Error($"Entry for {tempLogPath} could not be included in the zip file.");
        }
    }

    /// <summary>
    /// Returns the directory of the first path, or null when the array is null or empty, or when
    /// the path throws.
    /// </summary>
    private string? SafeGetDirectoryName(string[] logPaths)
    {
        if (logPaths is null || !logPaths!.Any())
        {
            this.Log().Error("The given array of log paths is null or empty.");
        }
        else
        {
            try
            {
                return Path.GetDirectoryName(logPaths[0]);
            }
            catch(ArgumentException e)
            {
                this.Log().Error($"The log path given has risen an argument exception: {logPaths[0]}",e);
            }
            catch (PathTooLongException e)
            {
                this.Log().Error($"The log path given is too long, and so it can not be safed. {logPaths[0]}", e);
            }
        }

        return null;
    }

    /// <summary>
    /// Returns null instead of throwing when either part is null or invalid.
    /// </summary>
    private string? SafeCombinedFolder(string path1, string path2)
    {
        try
        {
            return Path.Combine(path1, path2);
        }
        catch(ArgumentNullException e){
            this.Log().Error($"Trying to combined paths {path1} and {path2} was not possible. One or both are null.", e);
        }
        catch(ArgumentException e){
            this.Log().Error($"Trying to combine paths {path1} and {path2} was not possible; Invalid paths.", e);
        }   
        return null;
    }

    /// <summary>
    /// Returns null instead of throwing for an invalid path.
    /// </summary>
    private string? SafeGetFileName(string logPath)
    {
        try
        {
            return Path.GetFileName(logPath);
        }
        catch (ArgumentException e)
        {
            this.Log().Error($"Trying to get file name from {logPath} was not possible.", e);
        }
        return null;
    }

    /// <summary>
    /// Returns the path of an empty, newly created directory, or null when deleting, waiting for
    /// removal or creating fails.
    /// </summary>
    private string? SafeCreateFolder(string path)
    {
        if (Directory.Exists(path) && !Retry(() => Directory.Delete(path, true), $"Trying to delete {path}. Retrying."))
        {
            this.Log().Error($"Trying to delete {path} was not possible.");
            return null;
        }

        // A deleted directory can still be reported as existing for a short time, so its removal
        // is polled every 20 ms for up to 200 ms.
        CancellationTokenSource cancellationTokenSource = new CancellationTokenSource(200);
        CancellationToken token = cancellationTokenSource.Token;
        // Wait returns false when the poll has not finished within 200 ms, meaning the directory
        // still exists.
        bool deletingDirWasSuccessful = Task.Run(() => { while (Directory.Exists(path) && !token.IsCancellationRequested) { Thread.Sleep(20); } }, token).Wait(200);
        // Cancelling ends the polling loop if Wait timed out while the task was still running.
        cancellationTokenSource.Cancel();
        if (!deletingDirWasSuccessful)
        {
            return null;
        }

        if (Retry(() => Directory.CreateDirectory(path), $"Trying to create directory {path}. Retrying."))
        {
            return path;
        }

        this.Log().Error($"Trying to create directory {path} was not possible.");
        return null;
    }

    /// <summary>
    /// Method to attempt to execute an action multiple times. Some actions, such as creating or deleting a directory can fail
    /// if some processes are accessing those directories, so we need to retry those actions.
    /// </summary>
    /// <param name="action">Action to execute</param>
    /// <param name="attemptMessage">Message to display when attempting an action.</param>
    /// <param name="maxRetries">Maximum number of retries.</param>
    /// <param name="interval">Time interval to retry the action.</param>
    /// <returns>True if the action was successful, false otherwise.</returns>
    private bool Retry(Action action, string attemptMessage, int maxRetries = 10, int interval = 50)
    {
        // The delay grows linearly: attempt 0 retries at once, then 50, 100, … ms. With the
        // defaults that is ten tries and at most 2250 ms of sleep before false is returned.
        foreach (int attempt in Enumerable.Range(0, maxRetries))
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                this.Log().Warn($"Retry {attempt}");
                this.Log().Warn(attemptMessage, e);
                Thread.Sleep(interval * attempt);
            }
        }
        return false;
    }
}
