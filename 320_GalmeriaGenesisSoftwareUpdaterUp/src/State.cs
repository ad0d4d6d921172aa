using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
  /// <summary>
  /// This class is the base for all states
  /// the StartDownload and CancelDownload are only valid for the DownloadingState but 
  /// are added here to the State class to remove the need for casting in the DownloadPageViewModel 
  /// and/or in the ViewRepository.Model property. Similarly the StartInstallation and CancelInstallation is
  /// added for the InstallWaitState. The Cancel method is the most ambigous as it can also be used to cancel an 
  /// application update check in the InstallingState.
  /// </summary>
  [Serializable]
  [XmlRoot("State"),
   XmlInclude(typeof(IdleState)),
   XmlInclude(typeof(DownloadingState)),
   XmlInclude(typeof(InstallingState)),
   XmlInclude(typeof(InstallWaitState))
  ]
  public abstract class State
  {
    protected UpdateController UpdateController { get; set; }

    /// <summary>
    /// Used to check that we are in a correct state when the UpdateController is started
    /// </summary>
    public abstract void CheckInitialConditions();

    /// <summary>
    /// This method should be used to verify that all conditions are met to change state to this.
    /// </summary>
    public abstract bool StateChangeConditionsOk();

    public virtual void UpdateCheck()
    {
      LogHandler.Instance.AddInformation("The Update Check operation is not possible when in " + GetType().Name + ".");
    }

    public abstract void StartDownload();

    public abstract void CancelDownload();

    public virtual void CancelInstallation()
    {
      // Null-conditional, so a controller with no current state gives a message and not a
      // NullReferenceException.
      throw new InvalidOperationException( "Method not valid for this state. Current state: " + this.UpdateController.CurrentState?.ToString() );
    }

    public abstract void StartInstallation();

    public virtual void ContinueInstallation(Process process)
    {
      throw new InvalidOperationException("Method not valid for this state. Current state: " + this.UpdateController.CurrentState?.ToString());
    }

    public virtual void Recover()
    {
      Cleanup();
      this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, "Error occured, Application recovered.");
      // Cleanup runs before the change to Idle, so Idle never sees a stale manifest or leftover
      // files.
      this.UpdateController.ChangeState(this.UpdateController.IdleState);
    }

    protected virtual void UpdateCheckDoWork(object sender, DoWorkEventArgs e)
    {
      // The client id is chosen once, so statistics and the update check send the same id.
      var clientId = ChooseClientId();

      try
      {
        var collector = new CollectorService(this.UpdateController);
        // A failure to send statistics is logged and ignored so it cannot stop the update check.
        collector.SendStatistics(clientId);
      }
      catch (Exception ex)
      {
        this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, "Unexpected error collecting statistics", ex);
      }

      // Exceptions here go to RunWorkerCompleted as e.Error and are not caught.
      e.Result = this.UpdateController.VersionManager.CheckForUpdate(UpdateRequestFactory.CreateUpdateRequest(), clientId);
    }

    private Guid ChooseClientId()
    {
      var clientId = this.UpdateController.Preferences.ClientID;

      try
      {
        if (Environment.GetEnvironmentVariable("GALMERIA_ThisIsATestMachine") != null)
        {
          // Keeps the first 24 characters of the GUID string, hyphens included, and puts twelve 9s
          // in the last group, e.g. "xxxxxxxx-xxxx-xxxx-xxxx-999999999999".
          clientId = new Guid(clientId.ToString().Substring(0, 24) + "999999999999");
          this.UpdateController.LogHandler.AddInformation($"Using test machine clientID '{clientId}' instead of the original '{this.UpdateController.Preferences.ClientID}'.");
        }
      }
      catch (ArgumentException ex)
      {
        this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, "Unable to make clientID indicate that is comes from a test machine.", ex);
      }
      catch (Exception ex)
      {
        this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, "Unable to determine if the machine is a test machine.", ex);
      }

      return clientId;
    }

    public void Cleanup()
    {
      this.UpdateController.UpdateManifest = null;
      DeleteInstallFiles();
      // Notification comes after deletion; a failed delete is only logged, so handlers may still
      // find files left.
      this.UpdateController.NotifyInstallationDeleted();
    }

    private void DeleteInstallFiles()
    {
      try
      {
        if (Directory.Exists(Config.InstallFilesFolder))
        {
          // Delete files
          string[] files = Directory.GetFiles(Config.InstallFilesFolder);
          foreach (string file in files)
          {
            File.Delete(file);
          }

          // Subfolders are deleted recursively but the install folder itself is kept for the next
          // download.
          string[] dirs = Directory.GetDirectories(Config.InstallFilesFolder);
          foreach (string dir in dirs)
          {
            Directory.Delete(dir, true);
          }
        }
      }
      catch (Exception ex)
      {
        this.UpdateController.LogHandler.AddError(LogLevel.VALIDATION, "Unable to delete files or folder in the Application Data directory: " + Config.InstallFilesFolder, ex);
      }
    }

    protected bool CheckVersion()
    {
      // SingleOrDefault throws if two installed entries share the manifest name; a null manifest
      // throws here too.
      var application = UpdateRequestFactory
        .CreateUpdateRequest()
        .Software
        .SingleOrDefault(software => software.Name.Equals(this.UpdateController.UpdateManifest.ApplicationName, StringComparison.OrdinalIgnoreCase));

      if (application != null)
      {
        var currentVersion = new Version(application.Major, application.Minor, application.Build, application.Revision);
        // True only when installed >= MinimumVersion and < Version, e.g. 2.0 passes for minimum
        // 1.5 and update 2.1; an equal version means already updated.
        return currentVersion < new Version(this.UpdateController.UpdateManifest.Version)
          && currentVersion >= new Version(this.UpdateController.UpdateManifest.MinimumVersion);
      }

      // No installed application of that name counts as a failed version check.
      return false;
    }

    protected static void UpdateDownloadJobWithDestinationFolder(UpdateManifest manifest, string downloadDirectory)
    {
      // Replace the DownloadJob in Manifest with one that has a new DownloadFolder. This will serve as 
      // a message towards the Updater service that we need to change this.
      DownloadJob job = manifest.DownloadJob;
      job.DestinationFolder = downloadDirectory;
      // Assigned back so the change holds even if DownloadJob is a value type.
      manifest.DownloadJob = job;
    }

    protected static string BuildUpdateInfo(UpdateManifest manifest)
    {
      return $"app={manifest.ApplicationName}, version={manifest.Version}, customer={manifest.Customer}, market={Config.ManufacturerConfig.InstalledMarket}";
    }
  }
}
