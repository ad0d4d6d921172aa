using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Text;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
  /// <summary>
  /// This state called by the updater when its state is changed to 'InstallWaitState'.
  /// This state is used when there is a installer waiting to be installed. It can be used when all downloads has finished with success.
  /// </summary>
  public class InstallWaitState : State, ITimerManagerClient
  {
    public InstallWaitState()
    {
    }

    public InstallWaitState(UpdateController controller)
    {
      UpdateController = controller;
    }

    /// <summary>
    /// This method should be used to verify that all conditions are met for entering this state.
    /// </summary>
    public override bool StateChangeConditionsOk()
    {
      var result = true;

      // we just want to make sure that nothing is downloading since this is restart of us.
      CancelDownloadJobs();

      // Check the version first: if it fails, the folder and manifest checks are skipped and the
      // state cannot be entered.
      if (!this.CheckVersion())
        result = false;
      else
      {
        if (!Directory.Exists(Config.InstallFilesFolder))
          result = false;
        else
          result = this.IsValidUpdateManifest();
      }

      return result;
    }

    /// <summary>
    /// Used to check that we are in a correct state when the UpdateController is started
    /// </summary>
    public override void CheckInitialConditions()
    {
      CancelDownloadJobs();

      var logMessage = new StringBuilder($"CheckInitialConditions failed.{Environment.NewLine}");
      var directory = new DirectoryInfo(Config.InstallFilesFolder);
      // A missing folder is treated the same as an empty one.
      if (!directory.Exists || directory.GetFiles().Length == 0)
      {
        logMessage.AppendFormat("\t\t{0}", "InstallFiles directory is empty");
        InitialConditionsFailed(logMessage);
        return;
      }

      if (!this.IsValidUpdateManifest())
      {
        logMessage.AppendFormat("\t\t{0}", "Either manifest is empty, Install file or download files are missing.");
        InitialConditionsFailed(logMessage);
        return;
      }

      var galmeriaInstaller = Path.Combine(Config.InstallFilesFolder, this.UpdateController.UpdateManifest.InstallationJob.FileName);

      // An installer already running from the install folder means installation was interrupted,
      // so control passes to InstallingState and that process is resumed instead of starting a new
      // one.
      foreach (var installerProcess in Process.GetProcesses())
      {
        try
        {
          // MainModule throws for processes this one may not inspect, such as system or other-user
          // processes; the empty catch skips those and the scan goes on.
          if (galmeriaInstaller.Equals(installerProcess.MainModule.FileName, StringComparison.CurrentCultureIgnoreCase))
          {
            if (this.UpdateController.ChangeState(this.UpdateController.InstallingState))
            {
              this.UpdateController.CurrentState.ContinueInstallation(installerProcess);
            }
            // Returns whether or not the state change succeeded, so the version check below is
            // skipped once a running installer is found.
            return;
          }
        }
        catch (Exception)
        {
        }
      }

      // Comes after the process scan because a running installer may already have changed the
      // installed version.
      if (!this.CheckVersion())
      {
        logMessage.Append(string.Format(CultureInfo.InvariantCulture, "Application appears to have been updated - UpdateVersion and installed version are identical"));
        InitialConditionsFailed(logMessage);
      }
    }

    private void CancelDownloadJobs()
    {
      try
      {
        this.UpdateController.DownloadService.CancelAllJobs();
      }
      catch (ServiceNotRunningException ex)
      {
        var message = string.Format(CultureInfo.InvariantCulture, "InstallWaitState: Updater Service not running.");
        this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, message, ex);
      }
    }

    private void InitialConditionsFailed(StringBuilder logMessage)
    {
      this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, logMessage.ToString());
      Recover();
    }

    /// <summary>
    /// Returns false on a null manifest or on any missing installer or download file; an empty file
    /// list with the installer present counts as valid.
    /// </summary>
    private bool IsValidUpdateManifest()
    {
      if (this.UpdateController.UpdateManifest == null)
        return false;

      var galmeriaInstaller = Path.Combine(Config.InstallFilesFolder, this.UpdateController.UpdateManifest.InstallationJob.FileName);
      if (!File.Exists(galmeriaInstaller))
        return false;

      foreach (DownloadJobFile downloadFile in this.UpdateController.UpdateManifest.DownloadJob.Files)
      {
        var file = Path.Combine(Config.InstallFilesFolder, downloadFile.FileName);

        if (!File.Exists(file))
          return false;
      }

      return true;
    }

    public override void UpdateCheck()
    {
      this.UpdateController.NotifyCheckingForUpdate();
      var worker = new BackgroundWorker();
      worker.DoWork += UpdateCheckDoWork;
      worker.RunWorkerCompleted += UpdateCheck_Completed;
      worker.RunWorkerAsync();
    }

    public override void StartInstallation()
    {
      // Disc space is checked before blocking applications, so a user short of space is never
      // asked to close applications first.
      var installationDiscSpace = this.UpdateController.RequiredInstallDiscSpace;

      // If we do not have enough size, notify the installation manager
      if (installationDiscSpace > UpdateController.FreeDiscSpace)
        this.UpdateController.NotifyInsufficientDiscSpace(installationDiscSpace);
      else
      {
        var blockingApplications = GetBlockingApplications();
        if (blockingApplications.Any())
        {
          // Installation does not start while any blocking application runs; the user is notified
          // and this state is kept.
          LogHandler.Instance.AddInformation("Blocking applications: " + string.Join(",", blockingApplications.Select(app => app.Name)));
          this.UpdateController.NotifyApplicationIsRunning(blockingApplications);
          return;
        }

        // CurrentState is called only after a successful change, so StartInstallation runs on
        // InstallingState and not again on this state.
        if (this.UpdateController.ChangeState(this.UpdateController.InstallingState))
        {
          this.UpdateController.CurrentState.StartInstallation();
        }
      }
    }

    public override void CancelInstallation()
    {
      // objects related to the update process are not to be persisted in case the user decides to delay an installation.
      Cleanup();
      // CancelInstallation calls Cleanup first, so the manifest is null and the install files are
      // deleted before the switch to Idle.
      this.UpdateController.ChangeState(this.UpdateController.IdleState);
    }

    public override void StartDownload()
    {
      throw new InvalidOperationException("The StartDownload operation is not possible when in InstallWaitState.");
    }

    public override void CancelDownload()
    {
      throw new InvalidOperationException("The CancelDownload operation is not possible when in InstallWaitState.");
    }

    /// <summary>
    /// Returns a unique list of blocking applications,
    /// first search for any software where a process name matches the name of any running process,
    /// then search for any software where an additional executable is running
    /// </summary>
    /// <returns>A unique list of BlockingApps</returns>
    private IList<BlockingApplication> GetBlockingApplications()
    {
      var blockingApps = this.UpdateController.UpdateManifest.BlockingApplications;
      IList<BlockingApplication> runningBlockingApps = new List<BlockingApplication>();

      if (blockingApps != null)
      {
        // Matching is an exact, case-sensitive compare of the process name (without extension) to
        // app.Name; several processes of one app add it more than once.
        foreach (var process in Process.GetProcesses())
        {
          foreach (var app in blockingApps)
          {
            if (process.ProcessName == app.Name)
            {
              runningBlockingApps.Add(app);
            }
          }
        }
      }

      // GroupBy by Name keeps one entry per name, e.g. two processes of one app give one entry;
      // Distinct after that removes nothing by name.
      return runningBlockingApps
          .GroupBy(b => b.Name)
          .Select(b => b.First())
          .Distinct()
          .ToList();
    }

    /// <summary>
    /// Runs when the background check ends: a null result removes the download, another version
    /// replaces the manifest, the same version reminds the user.
    /// </summary>
    void UpdateCheck_Completed(object sender, RunWorkerCompletedEventArgs e)
    {
      if (e.Error == null)
      {
        var downloadedUpdateManifest = e.Result as UpdateManifest;

        if (downloadedUpdateManifest == null)
        {
          CancelInstallation();

          this.UpdateController.LogHandler.AddInformation("Removing downloaded update as it is no longer offered.");

          this.UpdateController.NotifyUpdateAvailable(false);
        }
        else
        {
          // Any version difference, higher or lower, drops the current download and takes the
          // newly offered manifest.
          if (this.UpdateController.UpdateManifest.Version != downloadedUpdateManifest.Version)
          {
            //This calls the cancel method as a transport does no longer offer the update
            this.CancelInstallation();

            this.UpdateController.LogHandler.AddInformation(
                $"Removing downloaded update as another one is offered: {BuildUpdateInfo(downloadedUpdateManifest)}.");

            // The new manifest is given the install folder as destination before it becomes
            // current, so a later download lands where this state looks.
            UpdateDownloadJobWithDestinationFolder(downloadedUpdateManifest, Config.InstallFilesFolder);

            // Replace current version with new one
            this.UpdateController.UpdateManifest = downloadedUpdateManifest;

            this.UpdateController.NotifyUpdateAvailable(true);
          }
          else
          {
            this.UpdateController.LogHandler.AddInformation(
                $"Downloaded update is still available: {BuildUpdateInfo(downloadedUpdateManifest)}.");
            this.UpdateController.NotifyUpdateAvailable(false);
            this.UpdateController.NotifyInstallationReminder();
          }
        }
      }
      else
      {
       // For an unreachable endpoint the inner exception is logged when present, as it holds the
       // network cause.
       if (e.Error is EndpointNotFoundException endpointNotFoundException)
          this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, "Update Check, service unavailable", endpointNotFoundException.InnerException ?? endpointNotFoundException);
        else
          this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, "Update Check", e.Error);

        this.UpdateController.NotifyUpdateAvailable(false);
        this.UpdateController.NotifyInstallationReminder();
      }
    }

    /// <summary>
    /// Reminder every 7 days (604,800,000 ms), counted from the last reminder stored in
    /// Preferences.
    /// </summary>
    public TimerSetup TimerSetup => new TimerSetup(
      TimeSpan.FromDays(7).TotalMilliseconds,
      this.UpdateController.Preferences.LastInstallationReminder
    );

    public void TimerElapsed()
    {
      this.UpdateController.NotifyInstallationReminder();
    }
  }
}
