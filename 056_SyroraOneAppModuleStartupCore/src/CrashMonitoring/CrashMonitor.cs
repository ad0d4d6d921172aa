/*
 * Uploads zipped app logs for recorded crashes to Firebase Storage once the device has internet.
 * ScheduleCrashLogsUpload first asks the condition controller whether a crash can be reported. If
 * it can, a new occurrence is recorded, and the upload goes ahead when that or any earlier stored
 * occurrence exists. The upload then waits for connectivity and, for each stored occurrence,
 * exports a log package, uploads it, removes the occurrence and deletes the local zip. One failure
 * is retried once after ten seconds, and a second failure is only logged.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using DynamicData;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.Diagnostics.Contracts.AppLogExport;
using Syrora.OneApp.Lib.Diagnostics.Contracts.Firebase.Storage;
using Syrora.OneApp.Lib.Networking.Contracts.Tools;
using Syrora.OneApp.Lib.Storage.Contracts.IO;
using ReactiveUI;

namespace Syrora.OneApp.Module.Startup.Core.CrashMonitoring
{
    public sealed class CrashMonitor : ICrashMonitor, IDisposable
    {
        private ICrashReportConditionController _crashReportConditionController;
        private ICrashReportRemoteDestinationProvider _crashReportRemoteDestinationProvider;
        private ILogsPackageExporter _logsPackageExporter;
        private IFileEditor _fileEditor;
        private IFirebaseStorageWrapper _firebaseStorageWrapper;
        private INetworkStateProvider _networkStateProvider;
        private ICrashOccurrenceStorage _appCrashOccurrenceStorage;
        private IAppLogger<CrashMonitor> _appLogger;
        private const string AppLogsFileName = "Logs.zip";
        /// <summary>
        /// Passed unchanged with each crash time into every LogExportRequest; what the three hours
        /// bound is decided by the exporter.
        /// </summary>
        private readonly TimeSpan _offset;
        private readonly TimeSpan _retryInterval;
        /// <summary>
        /// Holds the running pipeline so a new schedule call or Dispose can cancel it; null until
        /// the first schedule call.
        /// </summary>
        private IDisposable? _scheduledUpload;

        public CrashMonitor(
            ICrashReportConditionController crashReportConditionController,
            ICrashReportRemoteDestinationProvider crashReportRemoteDestinationProvider,
            ILogsPackageExporter logsPackageExporter,
            IFileEditor fileEditor,
            IFirebaseStorageWrapper firebaseStorageWrapper,
            INetworkStateProvider networkStateProvider,
            ICrashOccurrenceStorage crashOccurrenceStorage,
            IAppLogger<CrashMonitor> appLogger)
        {
            _crashReportConditionController = crashReportConditionController;
            _crashReportRemoteDestinationProvider = crashReportRemoteDestinationProvider;
            _logsPackageExporter = logsPackageExporter;
            _fileEditor = fileEditor;
            _firebaseStorageWrapper = firebaseStorageWrapper;
            _networkStateProvider = networkStateProvider;
            _appCrashOccurrenceStorage = crashOccurrenceStorage;
            _appLogger = appLogger;
            _offset = TimeSpan.FromHours(3);
            _retryInterval = TimeSpan.FromSeconds(10);
        }

        public void Dispose()
        {
            _scheduledUpload?.Dispose();
        }
        
        public void ScheduleCrashLogsUpload()
        {
            // Cancels any earlier pipeline so one monitor never runs two uploads at once.
            _scheduledUpload?.Dispose();
            // A false check ends the chain with no upload. Any exception waits _retryInterval on
            // the task pool, logs, and builds one fresh upload stream. That retry does not rerun
            // ShouldScheduleCrashUpload, so it adds no second occurrence, and its own failure is
            // logged and ends the chain empty.
            _scheduledUpload = Observable
                .FromAsync(ShouldScheduleCrashUpload)
                .Where(shouldSchedule => shouldSchedule)
                .Select(_ => CreateLogsUploadStream())
                .Switch()
                .Catch<bool, Exception>(exception =>
                    Observable
                        .Timer(_retryInterval, RxApp.TaskpoolScheduler)
                        .Do(_ =>  _appLogger.Error(exception, "Error uploading crash logs. Retrying..."))
                        .Select(_ => CreateLogsUploadStream())
                        .Switch()
                        .Catch<bool, Exception>(innerException =>
                        {
                            _appLogger.Error(innerException, "Uploading logs ultimately failed.");
                            return Observable.Empty<bool>();
                        })
                )
                .Subscribe();
        }

        private IObservable<bool> CreateLogsUploadStream()
        {
            // StartWith feeds the current reachability first, so an online device uploads at once;
            // otherwise the first true change is awaited, and Take(1) limits each stream to one
            // upload run.
            return _networkStateProvider.InternetConnectionChanged
                .StartWith(_networkStateProvider.IsInternetReachable)
                .Where(internetConnection => internetConnection)
                .Take(1)
                .DoAsync(_ => UploadCrashLogs());
        }

        private async Task UploadCrashLogs()
        {
            // Enumerates the list returned at the start; RemoveCrashOccurrence stores a new list
            // rather than editing this one, so removals inside the loop don't disturb iteration.
            foreach (var startTime in _appCrashOccurrenceStorage.GetCrashOccurrences())
            {
                var zippedLogs = string.Empty;
                try
                {
                    var settings = new LogExportRequest(startTime, _offset, AppLogsFileName, true);
                    zippedLogs = await _logsPackageExporter
                        .ExportLogPackage(settings)
                        .ConfigureAwait(false);
                    // A missing package ends the whole loop, not just this occurrence, so later
                    // occurrences stay stored for the next schedule; the finally block still
                    // deletes a non-empty path.
                    if (string.IsNullOrEmpty(zippedLogs) || !_fileEditor.CheckFileExists(zippedLogs))
                    {
                        return;
                    }

                    var destinationPath = _crashReportRemoteDestinationProvider.GetDestinationPath(zippedLogs);

                    await _firebaseStorageWrapper
                        .PutFile(destinationPath, zippedLogs)
                        .ConfigureAwait(false);

                    _appLogger.Information("Application crash logs uploaded.");

                    // Removed only after PutFile returns; if the upload throws, the occurrence
                    // stays stored for a later try.
                    _appCrashOccurrenceStorage.RemoveCrashOccurrence(startTime);
                }
                finally
                {
                    // Runs on success, early return or exception, so the local zip never outlives
                    // one iteration once its path is known.
                    if (!string.IsNullOrEmpty(zippedLogs))
                    {
                        _fileEditor.DeleteFileFromPath(zippedLogs);
                    }
                }
            }
        }

        private async Task<bool> ShouldScheduleCrashUpload()
        {
            // Example: the check is false but one older occurrence is stored, so nothing is added
            // and true is returned, which uploads the pending logs; both false returns false.
            var canReportCrash = await _crashReportConditionController.CanReportCrash();

            if (canReportCrash) _appCrashOccurrenceStorage.AddCrashOccurrence();

            var crashOccurranceExists = !_appCrashOccurrenceStorage.GetCrashOccurrences().IsNullOrEmpty();

            return canReportCrash || crashOccurranceExists;
        }
    }
}
