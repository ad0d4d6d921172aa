using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.InstallationManager;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
    /// <summary>
    /// The state where the update is being installed.
    /// </summary>
    public class InstallingState : State
    {
        /// <summary>
        /// Default ctor Only for OJB
        /// </summary>
        public InstallingState() : base()
        {
        }

        /// <summary>
        /// Setup the state, as part of the update controller.
        /// </summary>
        /// <param name="controller">The update controller.</param>
        public InstallingState(UpdateController controller)
        {
            this.UpdateController = controller;
            // Handlers are attached once and never detached, so this instance gets install events
            // for as long as the InstallManager lives.
            this.UpdateController.InstallManager.InstallComplete +=
              new EventHandler<InstallCompleteEventArgs>(InstallCompleted);

            this.UpdateController.InstallManager.InstallError +=
                new EventHandler<InstallErrorEventArgs>(InstallError);

            this.UpdateController.InstallManager.VerifyingSignatures += 
                new EventHandler<SignatureVerificationEventArgs>(InstallManager_VerifyingSignatures);

            this.UpdateController.InstallManager.SignatureVerificationFailed += 
                new EventHandler<SignatureVerificationFailedEventArgs>(InstallManager_SignatureVerificationFailed);
        }

        private void InstallCompleted(object sender, InstallCompleteEventArgs e)
        {
            this.UpdateController.LogHandler.AddInformation("Installation completed successfully");
            // Cleanup runs before the change to Idle, since Idle refuses a non-empty install
            // folder; the check afterwards looks for a follow-on update.
            Cleanup();
            this.UpdateController.Preferences.LastSuccessfulInstall = DateTime.Now;
            this.UpdateController.ChangeState(this.UpdateController.IdleState);
            this.UpdateController.UpdateCheck(false);
        }

        private void InstallError(object sender, InstallErrorEventArgs e)
        {
            this.UpdateController.LogHandler.AddInformation(
                string.Format(CultureInfo.CurrentCulture, "Installation Failed with exit code: {0}", 
                   e.SetupExitCode));

            // A failed install keeps the files and returns to waiting, so the user can retry.
            this.UpdateController.ChangeState(this.UpdateController.InstallWaitState);
        }

        private void InstallManager_VerifyingSignatures(object sender, SignatureVerificationEventArgs e)
        {
            this.UpdateController.NotifyVerifyingSignature(e.VerificationDone);
        }

        private void InstallManager_SignatureVerificationFailed(object sender, SignatureVerificationFailedEventArgs e)
        {
            this.UpdateController.LogHandler.AddError(LogLevel.Production, "Installation could not be started", e.Error);
            // A signature failure deletes the files, unlike an exit-code failure.
            Recover();
        }
        
        /// <summary>
        /// Called when the state is being changed into this state.
        /// Checks whether the folder structure is proper, otherwise recovery is done.
        /// Also deletes any BITS jobs left in the downloader service
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We are logging the exception, so just handling generic exceptions is deemed ok")]
        public override void CheckInitialConditions()
        {
            CancelDownloadJobs();

            StringBuilder logMessage = new StringBuilder("CheckInitialConditions failed." + Environment.NewLine);

            // A missing folder is treated the same as an empty one.
            if (!Directory.Exists(Config.InstallFilesFolder) || new DirectoryInfo(Config.InstallFilesFolder).GetFiles().Length == 0)
            {
                logMessage.AppendFormat("\t\t{0}", "InstallFiles directory is empty");
                InitialConditionsFailed(logMessage);
                return;
            }

            if (!IsValidUpdateManifest())
            {
                logMessage.AppendFormat("\t\t{0}", "Either manifest is empty, Install file or download files are missing.");
                InitialConditionsFailed(logMessage);
                return;
            }

            // The checks run in order and stop at the first failure, so only one reason is logged.
            if (!CheckVersion())
            {
                logMessage.Append(
                    string.Format(CultureInfo.InvariantCulture,
                    "Application appears to have been updated - UpdateVersion and installed version are identical"));
                InitialConditionsFailed(logMessage);
                return;
            }
        }

        /// <summary>
        /// Determines whether the state can be changed.
        /// </summary>
        /// <returns>
        /// True if conditions hold. False otherwise; in this case the UpdateController should clean up by 
        /// returning to the idle state.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",
            Justification = "We are just trying to walk the array and in the process we assume anything can fail")]
        public override bool StateChangeConditionsOk()
        {
            bool isOk = true;

            // We do not go to another state if the update has already been installed
            // (version inc. hotfix differ compared to installation file)...
            CancelDownloadJobs();

            // Never go to Idle if the installation has already started
            // If the application has been updated to the new version and the new version is shown
            // as manifest in UC during the intial check, if restarted we need to check if the Updater application
            // is running and should stay in this state

            bool installationAlreadyStarted = false;
            // Without a manifest the conditions cannot hold.
            if (this.UpdateController.UpdateManifest == null)
            {
                return false;
            }

            string installationFile = Path.Combine(Config.InstallFilesFolder, this.UpdateController.UpdateManifest.InstallationJob.FileName);

            foreach (Process processes in Process.GetProcesses())
            {
                try
                {
                    // MainModule throws for processes this one may not inspect, such as 64-bit or
                    // protected ones, so each failure is skipped.
                    if (installationFile.Equals(processes.MainModule.FileName, StringComparison.CurrentCultureIgnoreCase))
                    {
                        installationAlreadyStarted = true;
                        break;
                    }
                }
                catch (Exception)
                {
                }
            }

            // A running installer keeps this state even when the version check alone would reject
            // it.
            if (!installationAlreadyStarted && !CheckVersion())
             {
                isOk = false;
             }
            else if (Directory.Exists(Config.InstallFilesFolder))
            {
                isOk = IsValidUpdateManifest();
            }
            else
            {
                // Similar to Downoadingstate during close of the UC app - out dated installation files...
                isOk = false;
            }

            return isOk;
        }

        private void CancelDownloadJobs()
        {
            // get rid of any BITS jobs here...
            try
            {
                this.UpdateController.DownloadService.CancelAllJobs();
            }
            catch (ServiceNotRunningException snrex)
            {
                // The error is only logged; installation goes on even if stale jobs could not be
                // cancelled.
                this.UpdateController.LogHandler.AddError(LogLevel.Production,string.Format(
                    CultureInfo.InvariantCulture,
                    "InstallingState: Updater Service not running."), snrex);
            }
        }

        private void InitialConditionsFailed(StringBuilder logMessage)
        {
            this.UpdateController.LogHandler.AddError(LogLevel.Production, logMessage.ToString(), null);
            Cleanup();
            // Cleanup runs first because Idle will not accept leftover files.
            this.UpdateController.ChangeState(this.UpdateController.IdleState);
        }

        private bool IsValidUpdateManifest()
        {
            // exception if manifest corrupt
            if (this.UpdateController.UpdateManifest == null)
            {
                return false;
            }

            if (!File.Exists(Path.Combine(Config.InstallFilesFolder, this.UpdateController.UpdateManifest.InstallationJob.FileName)))
            {
                return false;
            }

            foreach (DownloadJobFile file in this.UpdateController.UpdateManifest.DownloadJob.Files)
            {
                if (!File.Exists(Path.Combine(Config.InstallFilesFolder, file.FileName)))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Not possible in InstallingState
        /// </summary>
        public override void StartDownload()
        {
            throw new InvalidOperationException("The StartDownload operation is not possible when in InstallingState.");
        }

        /// <summary>
        /// Not possible in InstallingState
        /// </summary>
        public override void CancelDownload()
        {
            throw new InvalidOperationException("The CancelDownload operation is not possible when in InstallingState.");
        }

        /// <summary>
        /// Starts the install. This is done using the GALMERIA windows installer IInstallExecuterClient implementation,
        /// The installation really begins when the process exits.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
            "Design",
            "CA1031:DoNotCatchGeneralExceptionTypes",    
            Justification = "Just need to make sure we are logging any error.")]
        public override void StartInstallation()
        {
            // Save for debug information
            this.UpdateController.Preferences.LastInstallAttempt = DateTime.Now;
            this.UpdateController.SaveSettings();

            try
            {
                // The pattern match fails on null as well as on a different type, and both give
                // the same exception.
                if (!(this.UpdateController.InstallManager is IInstallationExecuterClient installationExecuterClient))
                {
                    throw new InstallManagerException("Start Installation failed: InstallManager is not InstallExecuterClient");
                }

                // Prepare executer using the GALMERIA client

                WindowsInstallerInstallationExecuter executer = new WindowsInstallerInstallationExecuter(installationExecuterClient);

                // Start installation - this will verify signature(s) and may throw an exception
                this.UpdateController.InstallManager.StartInstall(this.UpdateController.UpdateManifest, executer, true);
            }
            catch (InstallManagerException imex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production,
                    "Installation could not be started", imex);

                // Delete files and prepare for new reminder if update is required (allways silent update)
                Recover();
            }
        }

        /// <summary>
        /// This happens after the processes has exited, and the parent is notified of the state change
        /// to IsIsntallingProcess
        /// </summary>
        /// <param name="process">The installation process</param>
        public override void ContinueInstallation(Process process)
        {
            // Callback
            // 'supposed' to be the installation process, for the managing of which our parent has exited.
            // This process will now monitor the supposed installation progress.

            try
            {
                if (!(this.UpdateController.InstallManager is IInstallationExecuterClient installExecuterClient))
                { 
                    throw new InstallManagerException("Continue Installation failed: InstallManager is not InstallExecuterClient");
                }

                // A new executer is built because the one made in StartInstallation does not
                // survive the parent process exiting.
                WindowsInstallerInstallationExecuter executer = new WindowsInstallerInstallationExecuter(installExecuterClient);

                // Continue
                this.UpdateController.InstallManager.ContinueInstallation(process, executer);
            }
            catch (InstallManagerException imex)
            {
                this.UpdateController.LogHandler.AddError(LogLevel.Production,
                    "Installation could not continue", imex);

                // Delete files and prepare for new reminder if update is required (allways silent update)
                Recover();
            }
        }
    }
}
