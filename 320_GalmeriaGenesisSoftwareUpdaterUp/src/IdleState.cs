using System;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.InstallationManager;
using Galmeria.Genesis.SoftwareUpdater.VersionManager;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
    /// <summary>
    /// The idle state of the UpdateController.
    /// </summary>
    public partial class IdleState : State, ITimerManagerClient
    {
        /// <summary>
        /// Default ctor only for OJB
        /// </summary>
        public IdleState() : base()
        {
        }

        /// <summary>
        /// Setup the state, as part of the update controller.
        /// </summary>
        /// <param name="controller">The update controller.</param>
        public IdleState(UpdateController controller)
        {
            this.UpdateController = controller;
        }

        /// <summary>
        /// Determines whether the state can be changed. To be able for the update controller
        /// to enter this state, it will be required that no updates has been downloaded.
        /// </summary>
        /// <returns>
        /// True if no updates has been found. False otherwise; in this case the UpdateController
        /// should clean up by 
        /// returning to the idle state.
        /// </returns>
        public override bool StateChangeConditionsOk()
        {
            bool isOk = true;

            // For safety't sake we try to lose any jobs from another UpdateController (other user or small past logon window)
            // Busy jobs (downloading or suspended) in the service with the same BITS job name are removed. This is to avoid
            // any conflicts when downloading. 
            try
            {
                // Runs on every attempt to enter Idle, clearing jobs left by another session
                // before the new state starts downloading.
                this.UpdateController.DownloadService.CancelAllJobs();
            }
            catch (ServiceNotRunningException snrex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production,
                    string.Format(CultureInfo.InvariantCulture,
                    "IdleState: Updater Service not running."), snrex);
                // The service error is logged but does not block entry into Idle; isOk is left
                // unchanged.
                Cleanup();
                this.UpdateController.NotifyServiceNotRunning(snrex);
            }

            if (Directory.Exists(Config.InstallFilesFolder))
            {
                // Leftover files stop entry, since Idle needs an empty install folder.
                if (Directory.GetFiles(Config.InstallFilesFolder).Length > 0)
                {
                    // InstallationFiles folder neither empty nor a valid DownloadManifest...
                    isOk = false;
                }
            }
            else
            {
                // A missing folder is created here, and entry is still allowed.
                UpdateController.CheckAndCreateFolderStructure();
            }

            return isOk;
        }

        /// <summary>
        /// Ensure a clean IdleState: No existing Installation files folder (cleanup) and no existing BITS jobs.
        /// </summary>
        /// <exception cref="SoftwareUpdaterException">if Installation files folder is not present</exception>
        public override void CheckInitialConditions()
        {
            // get rid of any BITS jobs here...
            try
            {
                // Cancellation runs before the folder check so no job can write files back after
                // Cleanup.
                this.UpdateController.DownloadService.CancelAllJobs();
            }
            catch (ServiceNotRunningException snrex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production,
                    string.Format(CultureInfo.InvariantCulture,
                    "IdleState: Updater Service not running."), snrex);
                Cleanup();
            }

            if (Directory.Exists(Config.InstallFilesFolder))
            {
                if (Directory.GetFiles(Config.InstallFilesFolder).Length > 0)
                {
                    this.UpdateController.LogHandler.AddInformation("Install Files folder not empty.");
                    Cleanup();
                }
            }
            else
            {
                // Unlike StateChangeConditionsOk, a missing folder here is an error, not something
                // to create.
                throw new SoftwareUpdaterException("Idle state: Install Files folder not present.");
            }
        }

        /// <summary>
        /// Constructs the update service proxy, and checks for updates on the server
        /// </summary>
        /// <remarks>
        /// If a new version is found, this is reported to the parent, possibly changing states.
        /// The UI should be locked while the check is occurring; the handling of this is left
        /// to the external code.
        /// </remarks>
        public override void UpdateCheck()
        {
            // The notification is sent before the worker starts so the UI can lock before the
            // result comes back.
            this.UpdateController.NotifyCheckingForUpdate();

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += new DoWorkEventHandler(UpdateCheckDoWork);
            worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(UpdateCheck_Completed);
            // The check runs on a worker thread; the completion handler runs on the thread that
            // called RunWorkerAsync when that thread has a synchronization context, as Windows
            // Forms does.
            worker.RunWorkerAsync();
        }

        /// <summary>
        /// Changes state to downloading if start has not been prevented by user (same notification), in which case we are Idle.
        /// </summary>
        public override void StartDownload()
        {
            // StartDownload is forwarded only if the change succeeded; otherwise the controller
            // stays Idle.
            if (this.UpdateController.ChangeState(this.UpdateController.DownloadingState))
            {
                this.UpdateController.CurrentState.StartDownload();
            }
        }

        /// <summary>
        /// No downloads are ongoing, but we clean up anyway
        /// </summary>
        public override void CancelDownload()
        {
            Cleanup();
        }

        /// <summary>
        /// Not possible in IdleState
        /// </summary>
        public override void StartInstallation()
        {
            throw new InvalidOperationException("The StartInstallation operation is not possible when in IdleState.");
        }

        // run when background worker finisher, handles UpdateCheck result
        private void UpdateCheck_Completed(object sender, RunWorkerCompletedEventArgs e)
        {
            // On error, e.Result must not be read, since BackgroundWorker would throw; only
            // e.Error is used.
            if (e.Error == null)
            {
                UpdateManifest updateInformation = e.Result as UpdateManifest;

                // New version null if not any update was found
                if (updateInformation != null)
                {
                    // Ensure that the update is downloaded to the download folder
                    UpdateDownloadJobWithDestinationFolder(updateInformation, Config.InstallFilesFolder);

                    this.UpdateController.LogHandler.AddInformation(
                        FormattableString.Invariant($"New update available: {BuildUpdateInfo(updateInformation)}."));

                    this.UpdateController.UpdateManifest = updateInformation;
                    this.UpdateController.NotifyUpdateAvailable(true);
                }
                else
                {
                    this.UpdateController.LogHandler.AddInformation("No Update available.");
                    this.UpdateController.NotifyUpdateAvailable(false);
                }
                return;
            }
            
            // Handle errors from server, updatecheck service etc
            if (e.Error is VersionManagerException vmex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Update Check", vmex);
            }
            else if (e.Error is CorruptedInstallationFilesException ciex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Update Check, corrupt installation", ciex);
                this.UpdateController.NotifyInstallationFilesCorrupted(e.Error);
            }
            else if (e.Error is SoftwareUpdaterException supex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Update Check, resume failed", supex);
            }
            else if (e.Error is System.ServiceModel.EndpointNotFoundException epex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Update Check, service unavailable", 
                    epex.InnerException ?? epex);
            }
            else
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production, "Update Check", e.Error);
            }
            // Every error path reports "no update" so the UI is unlocked in the same way as a
            // normal result.
            this.UpdateController.NotifyUpdateAvailable(false);
        }

        /// <summary>
        /// The timer setup for the class.
        /// </summary>
        public TimerSetup TimerSetup
        {
            get
            {
                // The preference is a whole number of days; 7 gives 604800000 ms.
                TimeSpan interval = new TimeSpan(
                    (int)this.UpdateController.Preferences.AutomaticUpdateCheckInterval, 0, 0, 0);

               return new TimerSetup(interval.TotalMilliseconds, this.UpdateController.Preferences.LastUpdateCheck); 
            }
        }

        /// <summary>
        /// Called when the timer in the UpdateController elapses.
        /// </summary>
        public void TimerElapsed()
        {
            this.UpdateController.UpdateCheck(false);
        }
    }
}
