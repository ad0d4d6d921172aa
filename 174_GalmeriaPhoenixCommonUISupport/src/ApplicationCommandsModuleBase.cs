/*
 * A base module that registers two commands in Initialize: "StartAutoDetect" hands off to the
 * subclass's ExecuteAutoDetect, and "SaveSupportFile" shows a save dialog and writes a support
 * archive. A switch-status event handler keeps a flag that, together with the remote-assistance
 * status, decides whether auto-detect may run. The support file, preference manager and
 * remote-assistance status are held as Lazy, so each is resolved only when first used. The
 * commands do not exist until Initialize has run.
 */
namespace Galmeria.Phoenix.CommonUI.Support
{
    using System;
    using System.Globalization;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Composition;
    using CommonUI;
    using Microsoft.Win32;
    using Galmeria.Phoenix.CommonUI.Preferences; // was "using Preferences;", which inside CommonUI.Support finds 174's CommonUI.Support.Preferences; IPreferenceManager and PreferencePath are 172's
    using Galmeria.Phoenix.Application.RemoteAssistance.StateController;

    public abstract class ApplicationCommandsModuleBase : Module
    {
        /// <summary>
        /// This is a localization key, not a file name: GetString resolves it to a format string,
        /// and the date is passed to that string as its only argument.
        /// </summary>
        private const string SupportFileNameFormatKey = "String.Common.SupportFile.Name.Format(Date)";
        private const string SupportFileDefaultExt = ".zip";
        private const string SupportFileFilter = "Archive|*.zip";

        private readonly Lazy<ISupportFile> supportFile;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly IShowDialogService showDialogService;

        /// <summary>
        /// Passed to SaveSupportFile as the list of log files to leave out of the archive.
        /// </summary>
        private readonly string[] excludedLogFiles = new string[]
        {
            // Duplicate information form Godzilla.log
            "OFULogging.txt",
        };

        /// <summary>
        /// Read by GetPreferencePath as a bool preference.
        /// </summary>
        private readonly PreferencePath autoDetectPath = new PreferencePath
                                       {
                                           Category = "CommunicationMedium",
                                           Element = "AutoDetect"
                                       };
        /// <summary>
        /// Written only by OnNoahSwitchProcessStatusChanged; while it is true,
        /// CanExecuteAutoDetectCommand returns false.
        /// </summary>
        private bool switchRequestFromNoahIsInProgress;
        protected readonly Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus;

        [ImportingConstructor]
        protected ApplicationCommandsModuleBase(
            Lazy<ISupportFile> supportFile,
            Lazy<IPreferenceManager> preferenceManager,
            IModuleSupport moduleSupport,
            IShowDialogService showDialogService,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus)
            : base(moduleSupport)
        {
            this.supportFile = supportFile;
            this.preferenceManager = preferenceManager;
            this.showDialogService = showDialogService;
            this.remoteAssistanceStatus = remoteAssistanceStatus;
        }

        public override void Initialize()
        {
            this.SubscribeToEvent<NoahSwitchProcessStatusChangedEvent>(this.OnNoahSwitchProcessStatusChanged);

            // Commands
            var autoDetectCommand = new PhoenixCommand(args => this.ExecuteAutoDetect(), args => this.CanExecuteAutoDetectCommand()) { Id = "StartAutoDetect" };
            this.RegisterCommand(autoDetectCommand);

            var supportFileCommand = new PhoenixCommand(args => this.ExecuteSaveSupportFile(), args => CanExecuteSaveSupportFile()) { Id = "SaveSupportFile" };
            this.RegisterCommand(supportFileCommand);
        }

        private void OnNoahSwitchProcessStatusChanged(NoahSwitchProcessStatusChangedEvent e)
        {
            // If either request is set, the flag becomes true; if both are cleared, it becomes
            // false again and auto-detect can run unless remote assistance blocks it.
            this.switchRequestFromNoahIsInProgress = e.IsClientSwitchRequested || e.IsModuleSwitchRequested;
        }

        protected abstract void ExecuteAutoDetect();

        /// <summary>
        /// The first query resolves the remote-assistance Lazy, and later queries reuse it;
        /// subclasses can override this to add further conditions.
        /// </summary>
        protected virtual bool CanExecuteAutoDetectCommand() => !this.switchRequestFromNoahIsInProgress && !this.remoteAssistanceStatus.Value.IsBlockingExecution;

        protected bool GetPreferencePath()
        {
            return this.preferenceManager.Value.GetPreference<bool>(this.autoDetectPath);
        }

        private static bool CanExecuteSaveSupportFile()
        {
            return true;
        }

        private void ExecuteSaveSupportFile()
        {
            var dlg = new SaveFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                FileName = this.GetSupportFileName(),
                DefaultExt = SupportFileDefaultExt,
                Filter = SupportFileFilter
            };

            // Show save file dialog box
            var result = this.showDialogService.ShowDialog(dlg);
            // ShowDialog returns a nullable bool, so only an explicit true saves; false or null
            // (cancelled or closed) writes nothing.
            if (result == true)
            {
                this.supportFile.Value.SaveSupportFile(dlg.FileName, this.excludedLogFiles);
            }
        }

        /// <summary>
        /// Gets the name of the support file.
        /// </summary>
        /// <returns>The name of the support file.</returns>
        protected virtual string GetSupportFileName()
        {
            // Uses local time with the invariant pattern dd-MM-yyyy, so day 5 of month 3 becomes
            // "05-03-" followed by the four-digit year.
            return string.Format(CultureInfo.InvariantCulture, SupportFileNameFormatKey.GetString(), DateTime.Now.ToString("dd-MM-yyyy", CultureInfo.InvariantCulture));
        }
    }
}
