/*
 * Declares the job operations and events the updater depends on: each job call takes a DownloadJob
 * and returns the job as the service now reports it, while completions and failures arrive
 * asynchronously as events.
 */
using System;
using Galmeria.Genesis.SoftwareUpdater.Common;
namespace Galmeria.Genesis.SoftwareUpdater.DownloadServiceFacade
{
    /// <summary>
    /// Interface for downloading functionality.
    /// </summary>
    public interface IDownloadServiceFacade
    {
        DownloadJob StartNewJob(DownloadJob job);
        DownloadJob CancelJob(DownloadJob job);
        DownloadJob UpdateJob(DownloadJob job);
        DownloadJob ResumeJob(DownloadJob job);
        bool IsServiceRunning();
        double GetDownloadProgress(DownloadJob job);
        void CancelAllJobs();

        event EventHandler<DownloadCompleteEventArgs> DownloadComplete;
        event EventHandler<DownloadErrorEventArgs> DownloadError;
    }
}
