/*
 * Drives the updater's persisted state machine together with its preferences and manifest files.
 * InitializeController must come first: it creates folders, loads preferences and the saved
 * manifest, and builds one instance of each state. InitializeState then reads the state file and
 * maps its type onto those instances. The public commands only forward to CurrentState.
 * ChangeState and the Notify methods are public, so state changes and event raising come from
 * outside. Each accepted state is written to disk so a later start resumes there, while failures
 * of preference files are logged and reported through SettingsFailed instead of thrown.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using Galmeria.Genesis.SoftwareUpdater.Common;
using Galmeria.Genesis.SoftwareUpdater.DownloadServiceFacade;
using Galmeria.Genesis.SoftwareUpdater.InstallationManager;
using Galmeria.Genesis.SoftwareUpdater.UpdateController.Persisting;
using Galmeria.Genesis.SoftwareUpdater.VersionManager;

namespace Galmeria.Genesis.SoftwareUpdater.UpdateController
{
    /// <summary>
    /// Runs the update cycle Idle -> Downloading -> InstallWait -> Installing through its states,
    /// keeps the preferences, the current manifest and the persisted state, and tells the UI what
    /// happens through its events.
    /// </summary>
    public class UpdateController
    {
        /// <summary>
        /// Set by UpdateCheck and passed on in UpdateAvailableEventArgs, so the listener can tell a
        /// manual check from an automatic one.
        /// </summary>
        private bool manualCheck;

        /// <summary>
        /// Preferences start as defaults until InitializeController loads the file. The state
        /// properties stay null until then, so no command may run before it.
        /// </summary>
        public UpdateController(IDownloadServiceFacade downloadService, IVersionManager versionManager,
            IInstallManager installManager, ILogHandler logHandler)
        {
            DownloadService = downloadService;
            VersionManager = versionManager;
            InstallManager = installManager;
            LogHandler = logHandler;
            Preferences = new Preferences();
        }

        #region Events

        /// <summary>Raised after every change of the current state.</summary>
        public event EventHandler UpdateStatusChanged;

        public event EventHandler CheckingForUpdate;

        public event EventHandler<UpdateAvailableEventArgs> UpdateAvailable;

        public event EventHandler<InstallationReadyEventArgs> InstallationReady;

        public event EventHandler InstallationReminder;

        public event EventHandler<InstallationDeletedEventArgs> InstallationDeleted;

        public event EventHandler<InstallationFilesCorruptedEventArgs> InstallationFilesCorrupted;

        public event EventHandler<ServiceNotRunningEventArgs> ServiceNotRunning;

        public event EventHandler<InsufficientDiscSpaceEventArgs> InsufficientDiscSpace;

        public event EventHandler<ApplicationIsRunningEventArgs> ApplicationIsRunning;

        public event EventHandler<VerifyingFileSignaturesEventArgs> VerifyingFileSignatures;

        public event EventHandler<EventArgs<SettingsError>> SettingsFailed;

        #endregion

        #region Parts and states

        public IDownloadServiceFacade DownloadService { get; }

        public IVersionManager VersionManager { get; }

        public IInstallManager InstallManager { get; }

        public ILogHandler LogHandler { get; }

        public Preferences Preferences { get; private set; }

        public UpdateManifest UpdateManifest { get; set; }

        public State CurrentState { get; private set; }

        public IdleState IdleState { get; private set; }

        public DownloadingState DownloadingState { get; private set; }

        public InstallWaitState InstallWaitState { get; private set; }

        public InstallingState InstallingState { get; private set; }

        /// <summary>Bytes the download job had transferred when this session started or resumed it.</summary>
        public ulong InitBytesTransferred { get; set; }

        /// <summary>Bytes the files of the current download need.</summary>
        public long RequiredDownloadDiscSpace =>
            UpdateManifest?.DownloadJob.Files?.Sum(file => (long)file.Size) ?? 0;

        /// <summary>Bytes the installation of the current update needs.</summary>
        public long RequiredInstallDiscSpace => UpdateManifest?.InstallSizeValue ?? 0;

        /// <summary>Free bytes on the drive of the install files folder.</summary>
        public long FreeDiscSpace => InstallFilesDrive.AvailableFreeSpace;

        /// <summary>
        /// Built anew on each read from the root of the full install folder path, for example
        /// "C:\", so the free space reported is current.
        /// </summary>
        private static DriveInfo InstallFilesDrive => new DriveInfo(Path.GetPathRoot(Path.GetFullPath(Config.InstallFilesFolder)));

        /// <summary>
        /// The state saved in the current state file, so a restart continues where the updater left
        /// off; Idle when none is saved or it cannot be read.
        /// </summary>
        public static State PersistedState
        {
            get
            {
                // A missing file, a null result or an unreadable file all fall back to a fresh
                // IdleState, so startup never fails here.
                if (!File.Exists(Config.CurrentStateFile))
                {
                    return new IdleState();
                }
                try
                {
                    using (var stream = new FileStream(Config.CurrentStateFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        return (State)new XmlSerializer(typeof(State)).Deserialize(stream) ?? new IdleState();
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is InvalidOperationException || ex is UnauthorizedAccessException)
                {
                    // The property is static, so it logs through the shared LogHandler instance
                    // rather than the controller's LogHandler.
                    Common.LogHandler.Instance.AddError(LogLevel.VALIDATION, "Persisted state could not be read - starting in IdleState.", ex);
                    return new IdleState();
                }
            }
            // FileMode.Create replaces any previous file. Errors are not caught here; ChangeState
            // catches them.
            set
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Config.CurrentStateFile));
                using (var stream = new FileStream(Config.CurrentStateFile, FileMode.Create, FileAccess.Write))
                {
                    new XmlSerializer(typeof(State)).Serialize(stream, value);
                }
            }
        }

        #endregion

        #region Start

        /// <summary>
        /// Creates the folders, reads the preferences and the saved manifest, and builds the states.
        /// </summary>
        public void InitializeController()
        {
            // LoadSettings can raise SettingsFailed, so listeners must subscribe before this call.
            // The states are built last, after the manifest they may depend on is in place.
            CheckAndCreateFolderStructure();
            LoadSettings();
            UpdateManifest = LoadUpdateManifest();
            IdleState = new IdleState(this);
            DownloadingState = new DownloadingState(this);
            InstallWaitState = new InstallWaitState(this);
            InstallingState = new InstallingState(this);
        }

        /// <summary>
        /// Enters the persisted state and lets it check that files, jobs and manifest still fit it.
        /// </summary>
        public void InitializeState()
        {
            State persisted = PersistedState;
            // The deserialized object is only used for its type; the controller keeps working with
            // the instances it built itself.
            CurrentState = StateOfType(persisted.GetType());
            LogHandler.AddInformation("Starting in " + CurrentState.GetType().Name + ".");
            // Listeners learn the starting state before CheckInitialConditions runs, so any change
            // that check makes arrives as a second notification.
            OnUpdateStatusChanged();
            CurrentState.CheckInitialConditions();
        }

        public void CheckAndCreateFolderStructure()
        {
            Directory.CreateDirectory(Config.ApplicationUpdaterFolder);
            Directory.CreateDirectory(Config.InstallFilesFolder);
        }

        private State StateOfType(Type stateType)
        {
            // Matches exact types only; any other type, including IdleState, maps to the IdleState
            // instance.
            if (stateType == typeof(DownloadingState))
                return DownloadingState;
            if (stateType == typeof(InstallWaitState))
                return InstallWaitState;
            if (stateType == typeof(InstallingState))
                return InstallingState;
            return IdleState;
        }

        private UpdateManifest LoadUpdateManifest()
        {
            // Null means no update is pending. The disk-space properties read null as 0 bytes.
            if (!File.Exists(Config.UpdateManifestFileName))
            {
                return null;
            }
            try
            {
                // A malformed or unreadable manifest is logged and treated like a missing one, so
                // the persisted state's initial checks see no manifest.
                return UpdateManifest.XmlToUpdateManifest(XDocument.Load(Config.UpdateManifestFileName));
            }
            catch (Exception ex) when (ex is UpdateManifestException || ex is XmlException || ex is IOException)
            {
                LogHandler.AddError(LogLevel.VALIDATION, "The saved update manifest could not be read.", ex);
                return null;
            }
        }

        #endregion

        #region Settings

        private void LoadSettings()
        {
            try
            {
                Preferences = PreferenceAccess.ReadPreferencesFromFile();
            }
            catch (PreferencesException pe)
            {
                // On failure, the defaults are used in memory but not written back, so the broken
                // file stays until the next SaveSettings.
                LogHandler.AddError(LogLevel.VALIDATION, "Error loading Preferences file - default preferences are used instead.", pe);
                Preferences = new Preferences();
                SettingsFailed?.Invoke(this, new EventArgs<SettingsError>(SettingsError.Loading));
            }
        }

        public void SaveSettings()
        {
            try
            {
                PreferenceAccess.WritePreferencesToFile(Preferences);
            }
            catch (PreferencesException pe)
            {
                // A failed save leaves the in-memory preferences unchanged; only the log and
                // SettingsFailed report it.
                LogHandler.AddError(LogLevel.VALIDATION, "Error saving Preferences file.", pe);
                SettingsFailed?.Invoke(this, new EventArgs<SettingsError>(SettingsError.Saving));
            }
        }

        #endregion

        #region State changes and commands

        /// <summary>
        /// Enters the new state when its conditions hold, saves it as the persisted state and tells
        /// the listeners.
        /// </summary>
        /// <returns>True when the state was changed.</returns>
        public bool ChangeState(State newState)
        {
            // The target state judges its own entry conditions. A refusal leaves CurrentState and
            // the state file unchanged.
            if (!newState.StateChangeConditionsOk())
            {
                LogHandler.AddInformation(string.Format(CultureInfo.InvariantCulture, "Change from {0} to {1} refused.",
                    CurrentState?.GetType().Name, newState.GetType().Name));
                return false;
            }
            LogHandler.AddInformation(string.Format(CultureInfo.InvariantCulture, "Changing state from {0} to {1}.",
                CurrentState?.GetType().Name, newState.GetType().Name));
            // The state is switched before saving, so a write error still leaves the new state
            // active in memory, while a restart resumes the last state saved.
            CurrentState = newState;
            try
            {
                PersistedState = newState;
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is InvalidOperationException)
            {
                LogHandler.AddError(LogLevel.VALIDATION, "Unable to save the current state.", ex);
            }
            // Raised on every accepted change, even when the save failed.
            OnUpdateStatusChanged();
            return true;
        }

        /// <summary>Checks for an update; a manual check is answered even when none is found.</summary>
        public void UpdateCheck(bool isManualCheck)
        {
            manualCheck = isManualCheck;
            // The check time is saved before the state runs the check, so it is stored even when
            // the check does nothing. DateTime.Now is local time.
            Preferences.LastUpdateCheck = DateTime.Now;
            SaveSettings();
            CurrentState.UpdateCheck();
        }

        public void StartDownload()
        {
            // Each command does whatever the current state defines for it, so the same call can
            // mean different things in different states.
            CurrentState.StartDownload();
        }

        public void CancelDownload()
        {
            CurrentState.CancelDownload();
        }

        public void StartInstallation()
        {
            CurrentState.StartInstallation();
        }

        public void CancelInstallation()
        {
            CurrentState.CancelInstallation();
        }

        #endregion

        #region Notifications

        private void OnUpdateStatusChanged()
        {
            UpdateStatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyCheckingForUpdate()
        {
            CheckingForUpdate?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Tells the listeners the result of the update check, then starts the download when the
        /// preferences ask for automatic downloads.
        /// </summary>
        public void NotifyUpdateAvailable(bool updateAvailable)
        {
            UpdateAvailable?.Invoke(this, new UpdateAvailableEventArgs(updateAvailable, manualCheck));
            // Comparing against the IdleState instance means the automatic download starts only
            // when the check left the controller idle and the preferences enable it.
            if (updateAvailable && Preferences.AutomaticDownloadEnabled && CurrentState == IdleState)
            {
                StartDownload();
            }
        }

        public void NotifyInstallationReady()
        {
            InstallationReady?.Invoke(this, new InstallationReadyEventArgs());
        }

        public void NotifyInstallationReminder()
        {
            // This time is kept in memory only; it reaches the file with the next SaveSettings
            // call, such as the one in UpdateCheck.
            Preferences.LastInstallationReminder = DateTime.Now;
            InstallationReminder?.Invoke(this, EventArgs.Empty);
        }

        public void NotifyInstallationDeleted()
        {
            InstallationDeleted?.Invoke(this, new InstallationDeletedEventArgs());
        }

        public void NotifyInstallationFilesCorrupted(Exception error)
        {
            InstallationFilesCorrupted?.Invoke(this, new InstallationFilesCorruptedEventArgs(error));
        }

        public void NotifyServiceNotRunning(Exception error)
        {
            ServiceNotRunning?.Invoke(this, new ServiceNotRunningEventArgs(error));
        }

        public void NotifyInsufficientDiscSpace(long requiredDiscSpace)
        {
            // Listeners get the required byte count together with the drive, such as
            // RequiredDownloadDiscSpace = 100 + 250 = 350 for two files, so they can compare it
            // with the free space.
            InsufficientDiscSpace?.Invoke(this, new InsufficientDiscSpaceEventArgs(requiredDiscSpace, InstallFilesDrive));
        }

        public void NotifyApplicationIsRunning(IList<BlockingApplication> blockingApplications)
        {
            ApplicationIsRunning?.Invoke(this, new ApplicationIsRunningEventArgs(blockingApplications));
        }

        public void NotifyVerifyingSignature(bool verificationDone)
        {
            VerifyingFileSignatures?.Invoke(this, new VerifyingFileSignaturesEventArgs(verificationDone));
        }

        #endregion
    }
}
