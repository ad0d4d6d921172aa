using System;
using System.Collections.Generic;
using System.IO;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
  /// <summary>
  /// Base EventArgs class used to avoid synchronous events by using unstatic data members. 
  /// </summary>
  public class EventArgs<T> : EventArgs
  {
    /// <summary>
    /// Readonly, so each instance keeps the data it was built with and handlers cannot swap it.
    /// </summary>
    readonly T p_EventData;

    public EventArgs(T data)
    {
      p_EventData = data;
    }

    public T Data
    {
      get { return p_EventData; }
    }
  }

  /// <summary>
  /// EventArgs holding information about an error that made the Installation files, retrieved from the Updater service, corrupt.
  /// </summary>
  public class InstallationFilesCorruptedEventArgs : EventArgs
  {
    /// <summary>
    /// Can be null if constructed with null; Error then returns null.
    /// </summary>
    private Exception ex;

    /// <summary>
    /// The exception occured.
    /// </summary>
    public Exception Error
    {
      get { return ex; }
    }

    public InstallationFilesCorruptedEventArgs(Exception ex)
    {
      this.ex = ex;
    }
  }

  /// <summary>
  /// EventArgs holding information about the downloaded file being ready for installation
  /// The downloaded file is ready for installation.
  /// </summary>
  public class InstallationReadyEventArgs : EventArgs
  {
    public InstallationReadyEventArgs()
    {
    }
  }

  /// <summary>
  /// EventArgs holding information about the installation process being finished. 
  /// The installation process is finished and the current update is installed correctly.
  /// </summary>
  public class InstallationCompleteEventArgs : EventArgs
  {
    public InstallationCompleteEventArgs()
    {
    }
  }

  /// <summary>
  /// EventArgs holding no information about the deletion of the installation files after an error.
  /// The installation files, retrieved from the Updater service, were corrupt.
  /// </summary>
  public class InstallationDeletedEventArgs : EventArgs
  {
    public InstallationDeletedEventArgs()
    {
    }
  }

  /// <summary>
  /// EventArgs holding no information about the current application running while its update process is being requested. 
  /// The currently running application need to be shutdown in order to proceed with the current update process.
  /// </summary>
  public class ApplicationIsRunningEventArgs : EventArgs<IList<BlockingApplication>>
  {
    /// <summary>
    /// The list is handed on as is; handlers see the same instance the state built.
    /// </summary>
    public ApplicationIsRunningEventArgs(IList<BlockingApplication> blockingApplications) : base(blockingApplications)
    {
    }
  }

  /// <summary>
  /// EventArgs holding no information about verifying a file signatures. 
  /// The verification of file signatures is in progress. Should this operation fail, the download files will be automatically downloaded again.
  /// </summary>
  public class VerifyingFileSignaturesEventArgs : EventArgs
  {
    /// <summary>
    /// The status of the validation.
    /// </summary>
    public bool VerificationDone { get; private set; }

    /// <summary>
    /// Raised with false when verification starts and true when it ends, per the VerificationDone
    /// name.
    /// </summary>
    public VerifyingFileSignaturesEventArgs(bool done)
    {
      VerificationDone = done;
    }
  }

  /// <summary>
  /// EventArgs holding information about the availability of a new version reviewed at the Updater service.
  /// This Updater is aware of a new version handled by the Updater service.
  /// </summary>
  public class UpdateAvailableEventArgs : EventArgs
  {
    private readonly bool updateAvailable;
    private readonly bool manualCheck;

    public bool ManualCheck
    {
      get { return manualCheck; }
    }

    public bool UpdateAvailable
    {
      get { return updateAvailable; }
    }

    /// <summary>
    /// ManualCheck separates user-started checks from timed ones, so handlers can choose whether to
    /// show a "no update" result.
    /// </summary>
    public UpdateAvailableEventArgs(bool isUpdateAvailable, bool isManualCheck)
    {
      this.updateAvailable = isUpdateAvailable;
      this.manualCheck = isManualCheck;
    }
  }

  /// <summary>
  /// EventArgs holding information about the current free disc space being lower than the required disc space.
  /// The physical drive hosting the ApplicationData folder does not have enough disc space to store the current installation files. 
  /// </summary>
  public class InsufficientDiscSpaceEventArgs : EventArgs
  {
    private long requiredDiscSpace;
    private DriveInfo driveInfo;

    public long RequiredDiscSpace
    {
      get { return requiredDiscSpace; }
    }

    public DriveInfo DriveInfo
    {
      get { return driveInfo; }
    }

    /// <summary>
    /// DriveInfo names the drive checked, so the message can show which drive lacks space beside
    /// RequiredDiscSpace in bytes.
    /// </summary>
    public InsufficientDiscSpaceEventArgs(long requiredDiscSpace, DriveInfo driveInfo)
    {
      this.requiredDiscSpace = requiredDiscSpace;
      this.driveInfo = driveInfo;
    }
  }

  /// <summary>
  /// EventArgs holding no information about the Noah Version error.
  /// </summary>
  public class LoadErrorEventArgs : EventArgs
  {
    public LoadErrorEventArgs()
    {
    }
  }
}
