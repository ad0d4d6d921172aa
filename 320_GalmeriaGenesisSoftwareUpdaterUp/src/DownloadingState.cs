using System;
using System.Globalization;
using System.IO;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.VersionManager;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
    /// <summary>
    /// State where the UpdateController downloads a new update. 
    /// This state is triggered by a new update being found when checking for 
    /// updates.
    /// </summary>
    public class DownloadingState : State, ITimerManagerClient
    {
        /// <summary>
        /// Default should never be used
        /// </summary>
        public DownloadingState() : base()
        {
        }

        /// <summary>
        /// Setup this state as part of the UpdateController.
        /// </summary>
        /// <param name="controller">The update controller.</param>
        public DownloadingState(UpdateController controller)
        {
            // Event handlers are attached once here and never detached, so each constructed
            // instance keeps receiving download events for the controller's lifetime.
            this.UpdateController = controller;
            this.UpdateController.DownloadService.DownloadComplete +=
              new EventHandler<DownloadCompleteEventArgs>(DownloadCompleted);
            this.UpdateController.DownloadService.DownloadError +=
                new EventHandler<DownloadErrorEventArgs>(DownloadError);
        }

        /// <summary>
        /// Cancels the download in progress (and the associated BITS job). Should
        /// only be called when downloading; otherwise it does nothing.
        /// </summary>
        public override void CancelDownload()
        {
            // The manifest copy may be stale; refreshing it from the service first means the
            // status check reflects the live transfer, not the last saved one.
            DownloadJob job = this.UpdateController.UpdateManifest.DownloadJob;
            job = this.UpdateController.DownloadService.UpdateJob(job);

            // Any status other than Downloading makes this a no-op, including suspended or errored
            // jobs.
            if (job.Status == DownloadJobStatus.Downloading)
            {
                try
                {
                    // Cancel must succeed before Cleanup, otherwise the transfer could keep
                    // writing into the folder being emptied.
                    this.UpdateController.DownloadService.CancelJob(job);
                    Cleanup();
                    this.UpdateController.ChangeState(this.UpdateController.IdleState);
                }
                catch (ServiceNotRunningException snrex)
                {
                    this.UpdateController.LogHandler.AddError(
                         LogLevel.Production,
                         string.Format(CultureInfo.InvariantCulture,
                         "Updater Service not running."),
                                snrex);
                    // The service is unreachable, so no state change is made here; only local
                    // files are cleared and the stop is reported.
                    Cleanup();
                    this.UpdateController.NotifyServiceNotRunning(snrex);
                }
                catch (DownloadServiceException dsex)
                {
                    this.UpdateController.LogHandler.AddError(LogLevel.Production, "Cancel download failed", dsex);
                    Recover();
                }
            }
        }

        /// <summary>
        /// Determines whether the UpdateController should be able to continue downloading
        /// an update that has been downloading/paused previously.
        /// 
        /// If all files are downloaded, then we can change state to "InstallWait" and notify the external system that an 
        /// update is ready to install. 
        /// 
        /// If some files are downloaded, but the installation file is still missing (or there is an UpdateManifest error)
        /// we cannot continue download, and need to recover (and delete all downloaded files)
        /// 
        /// </summary>
        public override void CheckInitialConditions()
        {
            // Manifest error
            if (this.UpdateController.UpdateManifest == null)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production,
                    "CheckInitialConditions failed: UpdateManifest not loaded - returning to Idle.", null);

                // Without a manifest there is no job or file list to check, so every later step
                // would fail; return straight away.
                Recover();

                return;
            }

            // Download done, move to InstallWaitState, and recheck
            if (AllFilesDownloaded() && File.Exists(Path.Combine(Config.InstallFilesFolder, this.UpdateController.UpdateManifest.InstallationJob.FileName)))
            {
                this.UpdateController.LogHandler.AddInformation("CheckInitialConditions: Download complete.");

                // The installation file is checked on its own because it need not be one of the
                // download job files.
                this.UpdateController.ChangeState(this.UpdateController.InstallWaitState);

                return;
            }

            // Continue download
            try
            {
                this.UpdateController.LogHandler.AddInformation("Resuming download.");

                // Resume runs before reading progress so the byte count taken below belongs to the
                // resumed job.
                this.UpdateController.DownloadService.ResumeJob(this.UpdateController.UpdateManifest.DownloadJob);

                DownloadJob job = this.UpdateController.DownloadService.UpdateJob(this.UpdateController.UpdateManifest.DownloadJob);
                // Progress is measured from this baseline, so bytes from an earlier session are
                // not counted again.
                this.UpdateController.InitBytesTransferred = job.JobProgress.BytesTransferred;
            }
            catch (DownloadServiceException dsex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Resuming download at startup failed - Recovering", 
                    dsex);

                // Execution continues after Recover, so the file check below still runs and reads
                // the manifest.
                Recover();
            }

            // Something wrong with download files
            if (!NoFilesDownloaded())
            { 
                // Reached only when at least one job file exists in the install folder.
                this.UpdateController.LogHandler.AddError(LogLevel.Production,
                    "CheckInitialConditions failed: Download files missing in InstallFiles folder.", null);

                // Cleanup runs before the Idle change, since entering Idle rejects a non-empty
                // install folder.
                Cleanup();
                this.UpdateController.ChangeState(this.UpdateController.IdleState);
            }
        }

        /// <summary>
        /// Determines whether the state can be changed.
        /// </summary>
        /// <returns>
        /// True if conditions hold. False otherwise; in this case the UpdateController should clean up by
        /// returning to the idle state. 
        /// </returns>
        public override bool StateChangeConditionsOk()
        {
            bool isOk = true;

            // no updatemanifest available
            if (this.UpdateController.UpdateManifest == null)
            {
                // With no manifest there is no job to start.
                isOk = false;
            }
            // no valid InstallationFiles folder
            else if (Directory.Exists(Config.InstallFilesFolder) && Directory.GetFiles(Config.InstallFilesFolder).Length == 0)
            {
                // For safety't sake we try to lose any BITS jobs from another UpdateController (other user or small past window)
                // Busy jobs (downloading or suspended) in the service with the same BITS job name are cancelled. This is to avoid
                // any conflicts when downloading.
                try
                {
                    // Only an existing but empty install folder gets here; stale jobs from another
                    // session are cancelled so the new job does not clash with them.
                    this.UpdateController.DownloadService.CancelAllJobs();
                }
                catch (ServiceNotRunningException snrex)
                {
                    this.UpdateController.LogHandler.AddError(LogLevel.Production, "Updater Service not running.", snrex);
                    Cleanup();
                    this.UpdateController.NotifyServiceNotRunning(snrex);
                    // A stopped service blocks entry even though the folder is empty, since no job
                    // could be started.
                    isOk = false;
                }
            }
            else
            {
                // This may always happend in DownloadingState if the UC app process is closed when in Download state, so the InstallFiles folder is non empty.
                // We cannot do anything here since we have no update available (dead transfer). We need to wait for a recurring update check to determine whether we have an update
                isOk = false;
            }

            // A missing install folder also lands in the else branch and yields false.
            return isOk;
        }

        /// <summary>
        /// Starts the download.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We do some logging here but always emit an exception")]
        public override void StartDownload()
        {
            try
            {
                long freeSpaceneeded = this.UpdateController.RequiredDownloadDiscSpace;

                // Both values are in the same unit; when the required space exceeds free space, no
                // job is started at all.
                if (freeSpaceneeded > UpdateController.FreeDiscSpace)
                {
                    // Recover runs before the notification so the user is told only after the
                    // state has been reset.
                    Recover();

                    this.UpdateController.NotifyInsufficientDiscSpace(freeSpaceneeded);
                }
                else
                {
                    // Start the job and store what the service returns in the manifest - this can be different from
                    // what we requested!
                    DownloadJob jobToStart = this.UpdateController.UpdateManifest.DownloadJob;
                    // The returned job replaces the requested one, so later resume, cancel and
                    // progress calls use the service's view of it.
                    this.UpdateController.UpdateManifest.DownloadJob =
                    this.UpdateController.DownloadService.StartNewJob(jobToStart);

                    // A fresh job starts at zero, so progress from a previous job is not carried
                    // over.
                    this.UpdateController.InitBytesTransferred = 0;

                    // The manifest is saved right after starting so a restart can find and resume
                    // this job.
                    this.UpdateController.UpdateManifest.Save(Config.UpdateManifestFileName);

                    this.UpdateController.Preferences.UpdateDownloadDate = DateTime.Now;
                    this.UpdateController.SaveSettings();
                }
            }
            catch (ServiceNotRunningException snrex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Updater Service not running.", snrex);
                Cleanup();
                // Other SoftwareUpdaterException types are caught below; this one only clears
                // files and reports.
                this.UpdateController.NotifyServiceNotRunning(snrex);
            }
            catch (SoftwareUpdaterException supex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Start Download failed", supex);

                Recover();
            }
        }

        /// <summary>
        /// Not possible in DownloadingState
        /// </summary>
        public override void StartInstallation()
        {
            throw new InvalidOperationException("The StartInstallation operation is not possible when in DownloadingState.");
        }

        /// <summary>
        /// True also when the job lists no files.
        /// </summary>
        private bool NoFilesDownloaded()
        {
            foreach (DownloadJobFile file in this.UpdateController.UpdateManifest.DownloadJob.Files)
            {
                if (File.Exists(Path.Combine(Config.InstallFilesFolder, file.FileName)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when the job lists no files, so callers pair it with the installation file check.
        /// </summary>
        private bool AllFilesDownloaded()
        {
            foreach (DownloadJobFile file in this.UpdateController.UpdateManifest.DownloadJob.Files)
            {
                if (!File.Exists(Path.Combine(Config.InstallFilesFolder, file.FileName)))
                {
                    return false;
                }
            }

            return true;
        }

        private void DownloadError(object sender, DownloadErrorEventArgs e)
        {            
            // A non-resumable error drops the whole transfer and its files.
            if (!e.ResumePossible)
            {
                this.UpdateController.LogHandler.AddInformation("BITS returned an error during download.");
                Cleanup();
                this.UpdateController.ChangeState(this.UpdateController.IdleState);
            }
            else // maybe temporary loss of connection
            {
                // Let the recurring status check prompt a Resume
                this.UpdateController.LogHandler.AddInformation(
                    "BITS returned an error, but resume is possible. Resume will be attempted during the Recurring status check");
                // The resume waits for the next timer tick, at most 300000 ms (5 minutes) later,
                // rather than running inside the event.
                jobWaiting = true;
            }
        }

        private bool jobWaiting = false;

        private void DownloadCompleted(object sender, DownloadCompleteEventArgs e)
        {
            // A failed save is only logged; the in-memory manifest still holds the completed job
            // and the flow goes on.
            try
            {
                this.UpdateController.UpdateManifest.DownloadJob = e.DownloadJob;
                this.UpdateController.UpdateManifest.Save(Config.UpdateManifestFileName);
            }
            catch (UpdateManifestException mex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production,
                   "DownloadingState: Error saving manifest.", mex);
            }

            this.UpdateController.LogHandler.AddInformation("Download complete.");

            // Setting the reminder time to now makes the first install reminder count from
            // completion.
            this.UpdateController.Preferences.LastInstallationReminder = DateTime.Now;
            this.UpdateController.SaveSettings();

            // If the external system is not notified on update, there is no point
            // in changing the state, since it will simply sit there.

            if (this.UpdateController.ChangeState(this.UpdateController.InstallWaitState))
            {
                this.UpdateController.NotifyInstallationReady();
            }
        }

        /// <summary>
        /// The timer setup for the class.
        /// </summary>
        /// <value>The timer setup.</value>
        public TimerSetup TimerSetup
        {
            get
            {
                return new TimerSetup()
                {
                    LastCheck = this.UpdateController.Preferences.LastRecurringDownloadCheck,
                    Interval = 300000
                };
            }
        }

        /// <summary>
        /// Called when the timer in the UpdateController elapses.
        /// </summary>
        public void TimerElapsed()
        {
            RecurringStatusCheck();
        }

        private void RecurringStatusCheck()
        {
            // Stamped first so the timer's next interval counts from this check even if a later
            // step throws.
            this.UpdateController.Preferences.LastRecurringDownloadCheck = DateTime.Now;

            // Download complete, move to install wait state and notify
            if (AllFilesDownloaded() && File.Exists(Path.Combine(Config.InstallFilesFolder, this.UpdateController.UpdateManifest.InstallationJob.FileName)))
            {
                this.UpdateController.LogHandler.AddInformation("Recurring download check: Download complete.");

                // As in DownloadCompleted, the result of the state change is checked before
                // notifying.
                if (this.UpdateController.ChangeState(this.UpdateController.InstallWaitState))
                {
                    this.UpdateController.NotifyInstallationReady();
                }
            }
            else
            {

                // notify if Download service is not running
                if (!this.UpdateController.DownloadService.IsServiceRunning())
                {
                    this.UpdateController.LogHandler.AddInformation("Recurring download check: Download service is not running");
                    this.UpdateController.NotifyServiceNotRunning(null);
                }

                // resume download if prompted 
                if (jobWaiting)
                {
                    // Cleared before the attempt, so a failed resume is not retried on each tick;
                    // Recover handles it instead.
                    jobWaiting = false;

                    // Continue   
                    try
                    {
                        this.UpdateController.LogHandler.AddInformation("Recurring download check: Resuming suspended download.");
                        DownloadJob job =
                        this.UpdateController.DownloadService.ResumeJob(this.UpdateController.UpdateManifest.DownloadJob);

                        // we get progress and upadte UC with this
                        job = this.UpdateController.DownloadService.UpdateJob(job);
                        this.UpdateController.InitBytesTransferred = job.JobProgress.BytesTransferred;
                        this.UpdateController.LogHandler.AddInformation("job status : " + job.Status.ToString());
                    }
                    catch (DownloadServiceException dsex)
                    {
                        this.UpdateController.LogHandler.AddError(LogLevel.Production, "Resuming download at recurring download check failed",
                            dsex);
                        Recover();
                    }
                }
            }
        }
    }
}
