/*
 * Runs a dialog that updates the spoken notification package on the connected sides. Derived
 * classes supply the dialog wording and the progress texts. Initialize reads the package
 * information and the expected duration for the active fitting session, then picks the dialog
 * text. The Update or Retry command asks the package manager to start the update. Progress comes
 * back through main-thread events, which set CurrentState, Progress and UpdateSeverity and then
 * refresh every command, so each command's enablement follows the state. IsUpdateInProgress is
 * shared between the command and the events: it is set to true when an update starts, and
 * recomputed whenever CurrentState is assigned.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.Dialogs
{
    /// <summary>
    /// Represents the view model for updating spoken notifications.
    /// </summary>
    public abstract class UploadSpokenNotificationViewModelBase : PhoenixViewModelBase
    {
        /// <summary>
        /// These values are compared with SpokenNotificationUpdateEvent.Status and CurrentState. A
        /// status that matches none of them leaves Progress unchanged and severity at Info.
        /// </summary>
        internal static class UpdateState
        {
            public const string Success = "Success";
            public const string Failed = "Failed";
            public const string Updating = "Updating";
        }

        private readonly ISpokenNotificationDduPackageManager spokenNotificationDduPackageManager;
        private readonly ICommunicationDevicesProvider communicationDevicesProvider;
        /// <summary>
        /// Per-side package information read in Initialize. Its strict sides decide which sides
        /// StartUpdatePackageInHi updates, and it supplies the language and speaker type for each
        /// side.
        /// </summary>
        private Sideable<SpokenNotificationPackage> packageInformation;

        /// <summary>
        /// Progress is set to this value when starting an update fails, so the bar shows as full in
        /// the error state.
        /// </summary>
        protected const int MaxProgressValue = 100;
        /// <summary>
        /// The expected update duration, turned into text in Initialize, for derived classes to use
        /// in their texts.
        /// </summary>
        protected string languageUploadDuration;
        /// <summary>
        /// The conflict reported by the package information, with the left side taking precedence.
        /// Initialize clears it for NewPackageAvailable unless the dialog was opened by a conflict.
        /// </summary>
        private string conflictId;
        /// <summary>
        /// The language passed as the Initialize state. When it is null or empty, each side's own
        /// package language is sent instead.
        /// </summary>
        private string selectedLanguage;

        /// <summary>
        /// Gets or sets the command for closing the view.
        /// </summary>
        public UICommand CloseCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for retrying failed updates.
        /// </summary>
        public UICommand RetryCommand { get; set; }

        /// <summary>
        /// Gets or sets the command for applying updates.
        /// </summary>
        public UICommand UpdateCommand { get; set; }

        /// <summary>
        /// Gets or sets the severity level of the update.
        /// </summary>
        public Severity UpdateSeverity { get => GetBackingValue<Severity>(); set => SetBackingValue(value); }

        /// <summary>
        /// Gets or sets the header text of the progress indicator.
        /// </summary>
        public string ProgressHeader { get => GetBackingValue<string>(); set => SetBackingValue(value); }

        /// <summary>
        /// Gets or sets the additional information to be displayed.
        /// </summary>
        public string AdditionalInfo { get => GetBackingValue<string>(); set => SetBackingValue(value); }

        /// <summary>
        /// Gets or sets the progress text.
        /// </summary>
        public string ProgressText { get => GetBackingValue<string>(); set => SetBackingValue(value); }

        /// <summary>
        /// Gets or sets the current state of the update.
        /// </summary>
        public string CurrentState { get => GetBackingValue<string>(); set { SetBackingValue(value); IsUpdateInProgress = value == UpdateState.Updating; } }

        /// <summary>
        /// Gets or sets the update progress in percentage (0-100).
        /// </summary>
        public double Progress { get => GetBackingValue<double>(); set => SetBackingValue(value); }

        /// <summary>
        /// Gets or sets the dialog title.
        /// </summary>
        public string DialogTitle { get => GetBackingValue<string>(); set => SetBackingValue(value); }

        /// <summary>
        /// Gets or sets the spoken notification dialog text.
        /// </summary>
        public string DialogText { get => GetBackingValue<string>(); set => SetBackingValue(value); }


        /// <summary>
        /// Gets a value indicating whether an update is in progress.
        /// </summary>
        protected bool IsUpdateInProgress { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="UploadSpokenNotificationViewModelBase"/> class.
        /// </summary>
        /// <param name="viewModelSupport">The support class for view model operations.</param>
        /// <param name="spokenNotificationDduPackageManager">The manager for spoken notification DDU packages.</param>
        /// <param name="communicationDevicesProvider">The provider for communication devices.</param>
        protected UploadSpokenNotificationViewModelBase(IViewModelSupport viewModelSupport, ISpokenNotificationDduPackageManager spokenNotificationDduPackageManager, ICommunicationDevicesProvider communicationDevicesProvider)
            : base(viewModelSupport)
        {
            this.spokenNotificationDduPackageManager = spokenNotificationDduPackageManager;
            this.communicationDevicesProvider = communicationDevicesProvider;
        }

        /// <inheritdoc/>
        public override void Initialize(object state, string locale)
        {
            base.Initialize(state, locale);
            ProgressHeader = string.Empty;

            // The state object is either the marker "InitByConflict" or a language. The marker
            // leaves selectedLanguage unchanged; any other value becomes the selected language,
            // and a null state gives null.
            if (state?.ToString() != "InitByConflict")
            {
                selectedLanguage = state?.ToString();
            }

            var communicationMedium = communicationDevicesProvider.SelectedCommunicationDevice.Medium;
            var isHighSpeed = communicationDevicesProvider.SelectedCommunicationDevice.IsHighSpeed;
            // The duration depends on the selected device's medium and speed. Interpolation turns
            // whatever the manager returns into a string.
            languageUploadDuration = $"{spokenNotificationDduPackageManager.GetExpectedUpdateDuration(ActiveFittingSessionId, communicationMedium, isHighSpeed)}";

            packageInformation = spokenNotificationDduPackageManager.GetSpokenNotificationPackageInformation(ActiveFittingSessionId);
            // The right side's conflict is used only when the left side, or its conflict, is null.
            conflictId = packageInformation?.Left?.ConflictId ?? packageInformation?.Right?.ConflictId;

            // A new-package conflict is kept only when the dialog was opened by that conflict.
            // Otherwise GetDialogText receives an empty conflict id.
            if (conflictId == "NewPackageAvailable")
            {
                if (state?.ToString() != "InitByConflict")
                {
                    conflictId = string.Empty;
                }
            }

            var language = packageInformation?.Left?.Language ?? packageInformation?.Right?.Language;

            // The title and text are set only when a language is known or the package is reported
            // corrupt. Otherwise DialogTitle and DialogText are not assigned here.
            if (!string.IsNullOrEmpty(language) || conflictId == "LanguagePackageCorrupt")
            {
                var (title, text) = GetDialogText(conflictId, selectedLanguage, language);
                DialogText = text;
                DialogTitle = title;
            }
        }

        /// <summary>
        /// hiLanguage is the left side's package language, or the right side's when the left has
        /// none. It may be null when only the corrupt-package conflict triggered the call.
        /// </summary>
        protected abstract (string title, string text) GetDialogText(string conflictId, string selectedLanguage, string hiLanguage);

        /// <summary>
        /// Called with the new CurrentState after every state change, so derived classes can
        /// refresh the progress texts.
        /// </summary>
        protected abstract void UpdateProgressTexts(string currentState);

        /// <inheritdoc/>
        protected override void SubscribeToEvents()
        {
            // All three handlers are dispatched on the main thread, where they set bindable
            // properties and refresh commands.
            SubscribeToEvent<SpokenNotificationUpdateEvent>(OnSpokenNotificationUpdate, EventThread.MainThread);
            SubscribeToEvent<SpokenNotificationStartUpdateFailedEvent>(OnSpokenNotificationStartUpdateFailed, EventThread.MainThread);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.MainThread);
        }

        /// <inheritdoc/>
        protected override void UnsubscribeFromEvents()
        {
            // Must match the three subscriptions above, with the same handler methods.
            UnsubscribeFromEvent<SpokenNotificationUpdateEvent>(OnSpokenNotificationUpdate);
            UnsubscribeFromEvent<SpokenNotificationStartUpdateFailedEvent>(OnSpokenNotificationStartUpdateFailed);
            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);
        }

        private void OnSpokenNotificationStartUpdateFailed(SpokenNotificationStartUpdateFailedEvent spokenNotificationStartUpdateFailedEvent)
        {
            // Failures for other fitting sessions are ignored.
            if (spokenNotificationStartUpdateFailedEvent.FittingSessionId != ActiveFittingSessionId)
                return;

            UpdateSeverity = Severity.Error;
            // A failed start is shown as a finished, failed update. Setting CurrentState to Failed
            // also clears IsUpdateInProgress, which makes Close and Retry executable.
            CurrentState = UpdateState.Failed;
            Progress = MaxProgressValue;

            UpdateProgressTexts(CurrentState);
            // The refresh is needed because each command's canExecute and availability read
            // CurrentState and IsUpdateInProgress.
            Commands.ForEach(c => c.Refresh());
        }

        private void OnSpokenNotificationUpdate(SpokenNotificationUpdateEvent spokenNotificationUpdateEvent)
        {
            AdditionalInfo = string.Empty;
            UpdateSeverity = Severity.Info;
            // Assigning CurrentState recomputes IsUpdateInProgress, which is true only for
            // Updating.
            CurrentState = spokenNotificationUpdateEvent.Status;

            UpdateProgressTexts(CurrentState);

            // Example: Status Success with CurrentProgress 100 gives Severity.Success, Progress
            // 100 and IsUpdateInProgress false. Close then becomes executable and returns true. An
            // unknown status keeps the old Progress and leaves severity at Info.
            switch (CurrentState)
            {
                case UpdateState.Updating:
                    Progress = spokenNotificationUpdateEvent.CurrentProgress;
                    break;
                case UpdateState.Success:
                    UpdateSeverity = Severity.Success;
                    Progress = spokenNotificationUpdateEvent.CurrentProgress;
                    break;
                case UpdateState.Failed:
                    UpdateSeverity = Severity.Error;
                    Progress = spokenNotificationUpdateEvent.CurrentProgress;
                    break;
                default:
                    break;
            }
            Commands.ForEach(c => c.Refresh());
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
                return;

            // Only newly disconnected sides trigger a check.
            if (e.NewlyDisconnectedSides().Any())
            {
                // The dialog closes with result false when no side is still connected, or when a
                // side dropped while no update was running. During an update with a side still
                // connected, it stays open.
                if (!ConnectedSidesChangedEventExtensions.IsAnySideConnected(e) || CurrentState != UpdateState.Updating)
                {
                    ExecuteClose(false);
                }
            }
        }

        /// <inheritdoc/>
        protected override void AddCommands()
        {
            // Close is disabled while an update runs. Its dialog result is true only when the last
            // state was Success.
            CloseCommand = new UICommand(() => ExecuteClose(CurrentState == UpdateState.Success), canExecute: () => !IsUpdateInProgress)
            {
                Id = "Close",
                LabelKey = "String.Common.Command.Close.Label",
            };

            // Retry is available only in the Failed state, and can execute only when no update is
            // running.
            RetryCommand = new UICommand(RetryFailedUpdate, () => !IsUpdateInProgress && CurrentState == UpdateState.Failed, () => CurrentState == UpdateState.Failed)
            {
                Id = "Retry",
                LabelKey = "String.Common.Command.Retry.Label",
                IsPreferred = true
            };

            // Update is available only while Retry is not, so Retry replaces it after a failure.
            // It cannot run during an update or after Success.
            UpdateCommand = new UICommand(StartUpdatePackageInHi, () => !IsUpdateInProgress && CurrentState != UpdateState.Success, () => RetryCommand?.Available == false)
            {
                Id = "Update",
                LabelKey = "String.Common.Command.Apply.Label",
                IsPreferred = true
            };

            Commands.Add(RetryCommand);
            Commands.Add(UpdateCommand);
            Commands.Add(CloseCommand);
        }

        private void RetryFailedUpdate()
        {
            // Clears what the failed attempt left behind before starting again. CurrentState stays
            // Failed until the next update event arrives.
            void ResetProgressInfo()
            {
                UpdateSeverity = Severity.Info;
                Progress = 0;
                ProgressText = string.Empty;
                ProgressHeader = string.Empty;
            }

            ResetProgressInfo();
            StartUpdatePackageInHi();
        }

        private void StartUpdatePackageInHi()
        {
            // Nothing is started when the package information has no strict sides;
            // IsUpdateInProgress then stays unchanged.
            if (!packageInformation.StrictSides().Any())
            {
                return;
            }

            // Set directly, without touching CurrentState. The next CurrentState assignment from
            // an event recomputes it.
            IsUpdateInProgress = true;

            var medium = communicationDevicesProvider.SelectedCommunicationDevice.Medium;
            var isHighSpeed = communicationDevicesProvider.SelectedCommunicationDevice.IsHighSpeed;
            // For each side, an explicit selectedLanguage overrides the package language. For
            // example, with selectedLanguage null, the left side's own package language is sent
            // for the left side.
            var packageLoc = packageInformation.Select(info => string.IsNullOrEmpty(selectedLanguage) ? info.Language : selectedLanguage);
            var spearkerTypes = packageInformation.Select(info => info.SpearkerType);

            // Sides, languages and speaker types all come from the same packageInformation, so
            // they describe the same sides.
            spokenNotificationDduPackageManager.UpdateSpokenNotificationPackages(ActiveFittingSessionId, medium, isHighSpeed, packageInformation.StrictSides().ToArray(), packageLoc, spearkerTypes);
        }

        private void ExecuteClose(bool dialogResult)
        {
            // Both the Close command and a side disconnect close the dialog only through this
            // assignment.
            DialogResult = dialogResult;
        }
    }
}
