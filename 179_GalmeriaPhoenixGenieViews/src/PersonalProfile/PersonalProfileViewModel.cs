/*
 * Presents a fitting session's personal profile and lets the user choose between two
 * personalization methods, a questionnaire and Act data, writing the choice to the session through
 * the clinical data manager. The constructor only stores dependencies and builds the two method
 * objects, the two mementos and the represcription helper. Initialize must run before use: it
 * reads the session, selects the stored method and snapshots both mementos from the same state.
 * Event handlers ignore other sessions, refresh Act data, retake the latest snapshot or roll data
 * back through RestoreSessionDataIfNeeded. A represcription subscription holds this profile's
 * causes until closing, and ConfirmClosing asks whether unsaved Act data should be saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
// using Galmeria.Phoenix.BusinessLogic.Clientmanager; // dead using
using Galmeria.Phoenix.BusinessLogic.ClientManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.BusinessLogic.Office;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Core;
// using Galmeria.Phoenix.CommonUI.Core.ComponentModels; // dead using
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Personalization;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.GenieViews.UIConditions;

namespace Galmeria.Phoenix.GenieViews.PersonalProfile
{
    [Export(new[] { typeof(PersonalProfileViewModel) })]
    public partial class PersonalProfileViewModel : PhoenixViewModelBase, ICanBlockUserInteraction
    {
        // Kept so that Initialize can pass ProvideFittingSession to the listening preferences
        // questionnaire.
        private readonly IViewModelSupport viewModelSupport;
        // The Lazy dependencies resolve on first use of .Value, so the constructor reads no
        // session data.
        private readonly Lazy<IClinicalDataManager> clinicalDataManager;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IOfficeClientManager> officeClientManager;
        private readonly Lazy<IPreferenceManager> preferenceManager;
        private readonly Lazy<IConfirmationService> confirmationService;
        // Set as the last step of CleanupAfterClosing; OnReprescriptionCompleted checks it so it
        // ignores events that arrive after cleanup.
        private bool cleanupComplete;
        private readonly Lazy<IReprescriptionModule> represcriptionModule;
        private readonly Lazy<IHcpFamilySelectedCondition> hcpFamilySelectedCondition;
        private readonly Lazy<IPerformanceAreasLogging> performanceAreasLogging;
        // Created in Initialize, not in the constructor, and the same instance is shared by
        // ClientData and Questionnaire.
        private ListeningPreferencesQuestionnaire listeningPreferencesQuestionnaire;

        // Snapshot taken once in Initialize and handed to the represcription helper as its
        // starting state; it is never retaken.
        private readonly PersonalProfileMemento initialPersonalProfileMemento;
        // Retaken after audiogram changes, completed represcriptions and new audiograms;
        // RestoreSessionDataIfNeeded restores from this one.
        private readonly PersonalProfileMemento latestPersonalProfileMemento;
        private readonly PersonalProfileReprescriptionHelper personalProfileReprescriptionHelper;
        // Filled in SubscribeToReprescriptionModule and passed as KnownCauses of the subscription.
        private ReprescriptionCause[] knownReprescriptionCauses;

        #region Public properties

        // ConfirmClosing sets this to false once the view is allowed to close.
        public bool IsInteractive
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        // Null when the session holds no Act value; a non-null value is one condition for the
        // not-available notification.
        public double? ActValueFromSession
        {
            get { return GetBackingValue<double?>(); }
            private set { SetBackingValue(value); }
        }
       
        // Always the negation of the clinical data manager's IsAdult answer for the active
        // session.
        public bool IsPediatricModeOn
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        // Written only by ShowActNotAvailableNotificationIfNeeded.
        public bool IsActNotAvailableNotificationShown
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        } 

        public PersonalizationClientDataViewModel ClientData
        {
            get { return GetBackingValue<PersonalizationClientDataViewModel>(); }
            private set { SetBackingValue(value); }
        }

        public QuestionnaireData Questionnaire
        {
            get { return GetBackingValue<QuestionnaireData>(); }
            private set { SetBackingValue(value); }
        }

        public ActData AudibleContrastThresholdData
        {
            get { return GetBackingValue<ActData>(); }
            private set { SetBackingValue(value); }
        }

        // Its IsChecked flag mirrors whether Act is the selected method and is read by
        // ShowActNotAvailableNotificationIfNeeded.
        public UICommand UseActPersonalizationCommand { get; private set; }

        public UICommand UseQuestionnaireCommand { get; private set; }

        // Set only by the two UpdateUse methods, so it holds either Questionnaire or
        // AudibleContrastThresholdData; it stays unset until one of them runs.
        public IPersonalizationMethodDetails SelectedPersonalizationMethod
        {
            get { return GetBackingValue<IPersonalizationMethodDetails>(); }
            private set { SetBackingValue(value); }
        }

        // Fixed two-item list, Questionnaire first and Act data second, filled once in the
        // constructor.
        public ClearAwareObservableCollection<IPersonalizationMethodDetails> PersonalizationMethods
        {
            get { return GetBackingValue<ClearAwareObservableCollection<IPersonalizationMethodDetails>>(); }
            private set { SetBackingValue(value); }
        }

        #endregion

        #region Construction and initialization

        // Several Lazy dependencies are not kept in fields; they are only handed on to
        // QuestionnaireData, ActData and the mementos.
        [ImportingConstructor]
        public PersonalProfileViewModel(
            IViewModelSupport viewModelSupport, 
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISortingService> sortingService,
            Lazy<IClinicalDataManager> clinicalDataManager,
            Lazy<IQuestionnairesManager> questionnairesManager,
            Lazy<IOfficeClientManager> officeClientManager,
            Lazy<ISoundManager> soundManager,
            Lazy<IPreferenceManager> preferenceManager,
            Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IReprescriptionModule> represcriptionModule,
            Lazy<IConfigurationManagerSupport> configurationManagerSupport,
            Lazy<IHcpFamilySelectedCondition> hcpFamilySelectedCondition,
            Lazy<IDateTimeProvider> dateTimeProvider,
            Lazy<IDisplayDateTimeProvider> displayDateTimeProvider,
            Lazy<IPerformanceAreasLogging> performanceAreasLogging,
            Lazy<IConfirmationService> confirmationService,
            Lazy<IUiResourceManager> uiResourceManager,
            Lazy<IConditionCatalog> conditionCatalog,
            IDispatcher dispatcher)
            : base(viewModelSupport)
        {
            this.viewModelSupport = viewModelSupport;
            this.clinicalDataManager = clinicalDataManager;
            this.officeClientManager = officeClientManager;
            this.fittingSupport = fittingSupport;
            this.sortingService = sortingService;
            this.preferenceManager = preferenceManager;
            this.represcriptionModule = represcriptionModule;
            
            // Built here so it can be placed in PersonalizationMethods; it gets the listening
            // preferences questionnaire later, in Initialize.
            Questionnaire = new QuestionnaireData(
                viewModelSupport.ProvideFittingSession,
                questionnairesManager,
                viewModelSupport.EventAggregator,
                soundManager,
                clinicalDataManager,
                remoteAssistanceStatus,
                sortingService,
                configurationManagerSupport,
                conditionCatalog,
                viewModelSupport.FeatureToggles);

            // Built here for the same reason as Questionnaire; its own Initialize runs in this
            // class's Initialize.
            AudibleContrastThresholdData = new ActData(
                clinicalDataManager,
                fittingSupport,
                viewModelSupport.StringResolver,
                dateTimeProvider,
                displayDateTimeProvider,
                viewModelSupport.ConditionCatalog,
                officeClientManager,
                viewModelSupport.CommandCatalog,
                uiResourceManager);
            
            // Both mementos read the same sources and differ only in when their snapshots are
            // taken.
            initialPersonalProfileMemento = new PersonalProfileMemento(temporarySessionManager, clinicalDataManager, questionnairesManager);
            latestPersonalProfileMemento = new PersonalProfileMemento(temporarySessionManager, clinicalDataManager, questionnairesManager);
            this.hcpFamilySelectedCondition = hcpFamilySelectedCondition;
            this.performanceAreasLogging = performanceAreasLogging;
            this.confirmationService = confirmationService;
            // Receives the same Lazy instances held in this class's fields.
            personalProfileReprescriptionHelper = new PersonalProfileReprescriptionHelper(this.represcriptionModule, this.clinicalDataManager);

            // Collection initializer order decides display order: Questionnaire, then Act data.
            PersonalizationMethods = new ClearAwareObservableCollection<IPersonalizationMethodDetails>(dispatcher)
            {
                Questionnaire,
                AudibleContrastThresholdData
            };
        }

        // Order matters: the listening preferences questionnaire must exist before ClientData and
        // Questionnaire are initialized, and the snapshots come after method selection.
        public override void Initialize()
        {
            base.Initialize();

            listeningPreferencesQuestionnaire = new ListeningPreferencesQuestionnaire(viewModelSupport.ProvideFittingSession, clinicalDataManager, sortingService);
            // Read before method selection so that the notification check at the end sees the
            // session value.
            ActValueFromSession = clinicalDataManager.Value.GetAudibleContrastThresholdValue(ActiveFittingSessionId);

            ClientData = new PersonalizationClientDataViewModel(
                clinicalDataManager,
                fittingSupport,
                sortingService,
                officeClientManager,
                listeningPreferencesQuestionnaire);
            // Office-specific data is loaded before ClientData.Initialize.
            ClientData.UpdateOfficeSpecificData();

            AudibleContrastThresholdData.Initialize();

            ClientData.Initialize();
            Questionnaire.Initialize(listeningPreferencesQuestionnaire);

            UpdatePediatricModeIsOn();
            ClientData.UpdateData();
            // May write the method back to the session through StoreIsActUsed, so it runs before
            // the snapshots are taken.
            SelectInitialPersonalizationMethod();

            // Both mementos start from the same state, taken after any method write above.
            initialPersonalProfileMemento.CreateSnapshot(ActiveFittingSessionId);
            latestPersonalProfileMemento.CreateSnapshot(ActiveFittingSessionId);

            // Needs the initial snapshot, so it follows CreateSnapshot.
            personalProfileReprescriptionHelper.Initialize(initialPersonalProfileMemento);

            // Last, because it depends on ActValueFromSession and on the command IsChecked flags
            // set by method selection.
            ShowActNotAvailableNotificationIfNeeded();
        }

        /// <summary>
        /// There is a change that we are cleaning up after closing the view after the session is closed.
        /// This will cause dependents to throw exceptions, and hence will be caught by the carry on program. Here we
        /// reset our handles to try and mitigate this.
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            initialPersonalProfileMemento.Cleanup();
            latestPersonalProfileMemento.Cleanup();
            Questionnaire.StopSound();
            hcpFamilySelectedCondition.Value.Unregister();
            // Set only after every cleanup step above has returned.
            cleanupComplete = true;
        }

        #endregion

        // Both commands can always execute; their actions route through
        // SelectPersonalizationMethod, and LabelKey and DescriptionKey are resource string keys.
        protected override void AddCommands()
        {
            base.AddCommands();

            // The fully qualified name is the PersonalizationMethods enum, not this class's
            // property of the same name.
            UseActPersonalizationCommand = new UICommand(() => SelectPersonalizationMethod(CommonUI.Support.Personalization.PersonalizationMethods.Act), () => true) 
            { 
                LabelKey = "String.PersonalProfile.PersonalizationMethod.Method.Act.Title.Label",
                DescriptionKey = "String.PersonalProfile.PersonalizationMethod.Method.Act.Content.Label",
            };

            UseQuestionnaireCommand = new UICommand(() => SelectPersonalizationMethod(CommonUI.Support.Personalization.PersonalizationMethods.Questionnaire), () => true)
            { 
                LabelKey = "String.PersonalProfile.PersonalizationMethod.Method.Questionnaire.Title.Label",
                DescriptionKey = "String.PersonalProfile.PersonalizationMethod.Method.Questionnaire.Content.Label",
            };
        }

        // Returns early when the requested method is already selected, so clicking the active
        // method writes nothing. Example: with Act selected, UseQuestionnaireCommand runs
        // UpdateUseQuestionnairePersonalization, which flips both IsChecked flags and stores
        // Questionnaire. A value outside the two cases throws.
        private void SelectPersonalizationMethod(PersonalizationMethods personalizationMethod)
        {
            // Reads SelectedPersonalizationMethod, so this relies on Initialize having selected a
            // method.
            if (personalizationMethod == SelectedPersonalizationMethod.PersonalizationMethod)
            {
                return;
            }

            switch (personalizationMethod)
            {
                case CommonUI.Support.Personalization.PersonalizationMethods.Questionnaire:
                    UpdateUseQuestionnairePersonalization();
                    break;
                case CommonUI.Support.Personalization.PersonalizationMethods.Act:
                    UpdateUseActPersonalization();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(personalizationMethod), personalizationMethod, null);
            }
        }

        // The condition registered here is unregistered in CleanupAfterClosing.
        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            hcpFamilySelectedCondition.Value.Register();
        }

        // Ten events are subscribed here and the same ten are removed in UnsubscribeFromEvents;
        // the Questionnaire forwards its own subscriptions.
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments);
            SubscribeToEvent<ReprescriptionCompletedEvent>(OnReprescriptionCompleted);
            SubscribeToEvent<AudiogramChangedEvent>(OnAudiogramChanged);
            SubscribeToEvent<QuestionnaireChangedEvent>(OnQuestionnaireChanged);
            SubscribeToEvent<OfficeClientChangedEvent>(OnOfficeClientChanged);
            SubscribeToEvent<BasicPersonalProfileUpdatedEvent>(OnBasicProfileUpdated);
            SubscribeToEvent<QuestionnaireQuestionAnsweredEvent>(OnQuestionnaireQuestionAnswered);
            SubscribeToEvent<NewAudiogramHandledEvent>(OnNewAudiogramHandled);
            SubscribeToEvent<AudibleContrastThresholdChangedEvent>(OnAudibleContrastThresholdChanged);
            SubscribeToEvent<PersonalizationMethodChangedEvent>(OnPersonalizationMethodChanged);

            Questionnaire.SubscribeToEvents();
            // This subscription is not removed in UnsubscribeFromEvents; ConfirmClosing
            // unsubscribes from the module when closing is allowed.
            SubscribeToReprescriptionModule();
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<ApplyingDetectedInstrumentsEvent>(OnApplyingDetectedInstruments);
            UnsubscribeFromEvent<ReprescriptionCompletedEvent>(OnReprescriptionCompleted);
            UnsubscribeFromEvent<AudiogramChangedEvent>(OnAudiogramChanged);
            UnsubscribeFromEvent<QuestionnaireChangedEvent>(OnQuestionnaireChanged);
            UnsubscribeFromEvent<OfficeClientChangedEvent>(OnOfficeClientChanged);
            UnsubscribeFromEvent<BasicPersonalProfileUpdatedEvent>(OnBasicProfileUpdated);
            UnsubscribeFromEvent<QuestionnaireQuestionAnsweredEvent>(OnQuestionnaireQuestionAnswered);
            UnsubscribeFromEvent<NewAudiogramHandledEvent>(OnNewAudiogramHandled);
            UnsubscribeFromEvent<AudibleContrastThresholdChangedEvent>(OnAudibleContrastThresholdChanged);
            UnsubscribeFromEvent<PersonalizationMethodChangedEvent>(OnPersonalizationMethodChanged);
            
            Questionnaire.UnsubscribeFromEvents();
        }

        // The user is asked only when Act is selected and the Act data has unsaved changes;
        // otherwise canClose stays true and only the base class and represcription module decide.
        public override bool ConfirmClosing()
        {
            var canClose = true;

            if (SelectedPersonalizationMethod.PersonalizationMethod == CommonUI.Support.Personalization.PersonalizationMethods.Act && AudibleContrastThresholdData.HasUnsavedData())
            {
                // Captured before the dialog so the value saved is the one present when the
                // question was asked.
                var savedAct = AudibleContrastThresholdData.ActValue;

                void CancelClosing() => canClose = false;

                // Saving writes the value to the session, then waits for the session's action
                // queue and its "/CALLBACK" queue so the pending writes are done before the view
                // closes.
                void SaveChanges()
                {
                    AudibleContrastThresholdData.ForceUpdateAndSaveValueToSession(savedAct);
                    ExecuteCommand("WaitForPendingActionsInActionQueue", ActiveFittingSessionId);
                    ExecuteCommand("WaitForPendingActionsInActionQueue", ActiveFittingSessionId + "/CALLBACK");
                }

                void SaveChangesAndClose()
                {
                    SaveChanges();
                }

                // The feature toggle chooses between the radio-button dialog and the older
                // three-button confirmation.
                if (IsFeatureEnabled(FeatureName.NewConfirmationModal))
                {
                    // The radio commands do nothing when run; only IsChecked is read after Ok.
                    // Save is checked by default.
                    var acceptChangesCmd = new UICommand(() => {})
                        { Id = "AcceptChanges", IsChecked = true, LabelKey = "String.Common.SaveChanges" };

                    var revertChangesCmd = new UICommand(() => { })
                        { Id = "RevertChanges", LabelKey = "String.Common.DiscardChanges" };

                    // Ok always allows closing; the Act value is saved only if the save option is
                    // still checked, so choosing discard closes without writing.
                    void ContinueClosingSaveChanges() {
                        canClose = true;

                        if (acceptChangesCmd.IsChecked)
                        {
                            SaveChangesAndClose();
                        }
                    }

                    // Both paths decide canClose through the callbacks, which this method reads
                    // right after ShowModal returns.
                    confirmationService.Value.Builder()
                        .WithCommands(new Dictionary<string, Action>
                        {
                            ["Ok"] = ContinueClosingSaveChanges,
                            ["Cancel"] = CancelClosing,
                        })
                        .WithTitleAndContentKeys("String.PersonalProfile.Act.Confirmation.Save.Title", "String.PersonalProfile.Act.Confirmation.Save.Message")
                        .WithRadioButtons(new UICollection<UICommand>{ acceptChangesCmd, revertChangesCmd})
                        .MakePrimary("Ok")
                        .ShowModal();
                    
                }
                else
                {
                    // Cancel blocks closing, No closes without saving, Yes saves and closes.
                    confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                    {
                        ["Cancel"] = CancelClosing,
                        ["No"] = () => {},
                        ["Yes"] = SaveChangesAndClose
                    }, "String.PersonalProfile.Act.Confirmation.Save.Title", "String.PersonalProfile.Act.Confirmation.Save.Message", Severity.Info);
                }
            }

            // The && chain short-circuits: when the user cancelled, neither base.ConfirmClosing
            // nor the represcription module's ConfirmClosing is called.
            var canExit = canClose && base.ConfirmClosing() && represcriptionModule.Value.ConfirmClosing(true, true);
            if (canExit)
            {
                // Only when every check passes is interaction blocked and the represcription
                // subscription removed; a refused close keeps both.
                IsInteractive = false;
                represcriptionModule.Value.Unsubscribe(Subscriber.ViewModel);
            }
            
            return canExit;
        }

        #region Event handlers

        // Retakes the latest snapshot for the active session only; events for other sessions are
        // ignored.
        private void OnAudiogramChanged(AudiogramChangedEvent obj)
        {
            if (obj.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }
            latestPersonalProfileMemento.CreateSnapshot(ActiveFittingSessionId);
        }

        // Refreshes client data, then reapplies the method stored in the session. Any stored value
        // other than Questionnaire takes the Act path, and these calls bypass the early return in
        // SelectPersonalizationMethod, so they run even when the method is unchanged.
        private void OnBasicProfileUpdated(BasicPersonalProfileUpdatedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            ClientData.UpdateData();
            if (clinicalDataManager.Value.GetSelectedPersonalizationMethod(ActiveFittingSessionId) == PersonalizationMethod.Questionnaire)
            {
                UpdateUseQuestionnairePersonalization();
            }
            else
            {
                UpdateUseActPersonalization();
            }

            

            UpdatePediatricModeIsOn();
        }

        // Fixed help topic key for this view.
        public override string HelpId
        {
            get { return "Help.10_Selection_PersonalProfile"; }
        }

        #endregion

        // Example: IsAdult returns false, so IsPediatricModeOn becomes true.
        private void UpdatePediatricModeIsOn()
        {
            IsPediatricModeOn = !clinicalDataManager.Value.IsAdult(ActiveFittingSessionId);
        }

        // The personal profile's own causes are held until it closes; the user is asked about them then.
        private void SubscribeToReprescriptionModule()
        {
            // Twelve causes that belong to the personal profile; the module passes only these to
            // this subscriber.
            knownReprescriptionCauses = new[]
            {
                ReprescriptionCause.PersonalActValueChange, ReprescriptionCause.PersonalActivatedAud, ReprescriptionCause.PersonalActiveListeningActivation,
                ReprescriptionCause.PersonalActiveListeningDeactivation, ReprescriptionCause.PersonalChild, ReprescriptionCause.PersonalChildDetermination,
                ReprescriptionCause.PersonalChildManualUpdate, ReprescriptionCause.PersonalGender, ReprescriptionCause.PersonalLanguageChange,
                ReprescriptionCause.PersonalTwoSidedUse, ReprescriptionCause.PersonalizationChange, ReprescriptionCause.PersonalizationMethodChanged
            };
            // AskUserWhenClosing defers the prompt to closing. HandledBySubscriber filters
            // suggested events, and PendingReprescriptionAdded publishes a refresh event.
            represcriptionModule.Value.Subscribe(new Subscription
            {
                Subscriber = Subscriber.ViewModel,
                ReprescriptionMethod = ReprescriptionMethod.AskUserWhenClosing,
                KnownCauses = knownReprescriptionCauses,
                HandledBySubscriber = LocalEventHandlerForReprescriptionModule,
                PendingReprescriptionAdded = PendingReprescriptionHandler()
            });
        }

        // Returns true for another session, outside fine tuning, or when the helper clears every
        // case. Example: three suggested cases, all found invalid, gives an empty list and true;
        // one remaining gives false.
        private bool LocalEventHandlerForReprescriptionModule(ReprescriptionSuggestedEvent represcriptionSuggestedEvent)
        {
            if (represcriptionSuggestedEvent.FittingSessionId != ActiveFittingSessionId)
            {
                return true; // Unsubscribe
            }

            if (!fittingSupport.Value.IsInFineTuning)
            {
                return true; // Unsubscribe
            }

            // The expired cases are discarded here; only PendingReprescriptionHandler uses them.
            var validRepres = personalProfileReprescriptionHelper.ClearInvalidReprescriptionCases(ActiveFittingSessionId, represcriptionSuggestedEvent.ReprescriptionCases.Represcriptions, out _);
            return !validRepres.Any(); // Unsubscribe if no represcriptions are left
        }

        // Not filtered by session. With no detected instruments, FirstOrDefault and ?. make the
        // stored default family preference null.
        private void OnApplyingDetectedInstruments(ApplyingDetectedInstrumentsEvent e)
        {
            var firstInstrumentKey = e.DetectedInstruments.AsEnumerable().FirstOrDefault();
            preferenceManager.Value.SetPreference(InstrumentSelectionPreferencePaths.DefaultFamilyPath, firstInstrumentKey?.Family);

            hcpFamilySelectedCondition.Value.Enable();

            // Logs the step change before running the navigation command so the log entry comes
            // first.
            performanceAreasLogging.Value.OnChangingStep("Welcome", "To_InstrumentStep");
            ((ICommand)GetCommand("To_InstrumentStep")).Execute(null);
        }

        // Ignores events after cleanup, for other sessions, or without a program result.
        private void OnReprescriptionCompleted(ReprescriptionCompletedEvent e)
        {
            if (cleanupComplete || e.FittingSessionId != ActiveFittingSessionId || e.CompletedResult.ReprescribedPrograms == null)
            {
                return;
            }
            
            // Represcriptions caused by instrument selection never update the snapshot.
            if (e.CompletedResult.Cause == ReprescriptionCause.InstrumentSelection)
            {
                return; // WINDOWS-5831 This causes issues for personalization
            }

            // A side counts only when its array is non-null and non-empty. Example: Left null and
            // Right with two programs gives hasRight, so the snapshot is retaken.
            var hasLeft = e.CompletedResult.ReprescribedPrograms.Left != null && e.CompletedResult.ReprescribedPrograms.Left.Length > 0;
            var hasRight = e.CompletedResult.ReprescribedPrograms.Right != null && e.CompletedResult.ReprescribedPrograms.Right.Length > 0;

            if (hasLeft || hasRight)
            {
                latestPersonalProfileMemento.CreateSnapshot(ActiveFittingSessionId);
            }
        }
        
        // No active-session check; the event's own session id is passed on.
        private void OnQuestionnaireQuestionAnswered(QuestionnaireQuestionAnsweredEvent e)
        {
            RestoreSessionDataIfNeeded(e.FittingSessionId);
        }

        // Only changes to the questionnaire's "Root" element in the active session are handled.
        private void OnQuestionnaireChanged(QuestionnaireChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId || e.QuestionnaireElementId != "Root")
            {
                return;
            }

            RestoreSessionDataIfNeeded(e.FittingSessionId);
        }

        // The value is reread before the restore and notification steps so both use the new
        // session value.
        private void OnAudibleContrastThresholdChanged(AudibleContrastThresholdChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }

            AudibleContrastThresholdData.ForceUpdate();
            ActValueFromSession = clinicalDataManager.Value.GetAudibleContrastThresholdValue(ActiveFittingSessionId);
            RestoreSessionDataIfNeeded(e.FittingSessionId);
            ShowActNotAvailableNotificationIfNeeded();
        }

        private void OnPersonalizationMethodChanged(PersonalizationMethodChangedEvent e)
        {
            if (e.FittingSessionId != ActiveFittingSessionId)
            {
                return;
            }            
            // Rechecks the notification because a method change can alter the warning answer.
            RestoreSessionDataIfNeeded(e.FittingSessionId);
            ShowActNotAvailableNotificationIfNeeded();
        }

        // Filtered by client id rather than fitting session id.
        private void OnOfficeClientChanged(OfficeClientChangedEvent e)
        {
            if (e.ClientId != fittingSupport.Value.ClientId)
            {
                return;
            }

            ClientData.UpdateOfficeSpecificData();
            AudibleContrastThresholdData.ForceUpdate();
        }

        // Not filtered by session. When Act is selected and the session now has a value, Act is
        // stored as the method and the latest snapshot is retaken.
        private void OnNewAudiogramHandled(NewAudiogramHandledEvent obj)
        {
            AudibleContrastThresholdData.ForceUpdate();
            ActValueFromSession = clinicalDataManager.Value.GetAudibleContrastThresholdValue(ActiveFittingSessionId);
            if (SelectedPersonalizationMethod is ActData && ActValueFromSession.HasValue)
            {
                StoreIsActUsed(true);
                latestPersonalProfileMemento.CreateSnapshot(ActiveFittingSessionId);
            }
            ShowActNotAvailableNotificationIfNeeded();
        }

        // Does nothing when the memento reports that personal data changed; otherwise it restores
        // the latest snapshot and refreshes client data and the pediatric flag.
        private void RestoreSessionDataIfNeeded(string fittingSessionId)
        {
            if (latestPersonalProfileMemento.PersonalDataChanged(fittingSessionId))
            {
                return;
            }
            // Roll back data changed by other users
            latestPersonalProfileMemento.Restore(fittingSessionId);

            ClientData.UpdateData();
            UpdatePediatricModeIsOn();
        }

        // Only Questionnaire and Act are handled; any other stored value leaves the selection and
        // both commands unchanged.
        private void SelectInitialPersonalizationMethod()
        {
            var personalizationMethod = clinicalDataManager.Value.GetSelectedPersonalizationMethod(ActiveFittingSessionId);
            switch (personalizationMethod)
            {
                case PersonalizationMethod.Questionnaire:
                    UpdateUseQuestionnairePersonalization();
                    break;
                case PersonalizationMethod.Act:
                    UpdateUseActPersonalization();
                    break;
            }
        }

        // Act is written to the session only when an Act value exists; without one the selection
        // changes on screen but the stored method is left as it was.
        private void UpdateUseActPersonalization()
        {
            UseActPersonalizationCommand.IsChecked = true;
            UseQuestionnaireCommand.IsChecked = false;
            SelectedPersonalizationMethod = AudibleContrastThresholdData;
            if (AudibleContrastThresholdData.ActValue != null)
            {
                StoreIsActUsed(true);
            }

            ShowActNotAvailableNotificationIfNeeded();
        }

        // Questionnaire is always written to the session.
        private void UpdateUseQuestionnairePersonalization()
        {
            UseQuestionnaireCommand.IsChecked = true;
            UseActPersonalizationCommand.IsChecked = false;
            SelectedPersonalizationMethod = Questionnaire;
            StoreIsActUsed(false);
        }

        // Example: true maps to Act, false to Questionnaire.
        private void StoreIsActUsed(bool isUsed)
        {
            var personalizationMethod = isUsed ? PersonalizationMethod.Act : PersonalizationMethod.Questionnaire;
            clinicalDataManager.Value.SetPersonalizationMethod(ActiveFittingSessionId, personalizationMethod);
        }

        // All three must hold: Act checked, a session value present, and the manager asking for
        // the warning. A null ActValueFromSession gives false without querying the manager.
        private void ShowActNotAvailableNotificationIfNeeded()
        {
            var showNotAvailableNotification = UseActPersonalizationCommand.IsChecked
                                               && ActValueFromSession.HasValue
                                               && clinicalDataManager.Value.ShouldShowPersonalizationMethodWarning(ActiveFittingSessionId, PersonalizationMethod.Act);
            IsActNotAvailableNotificationShown = showNotAvailableNotification;
        }

        // Outside fine tuning nothing is published. Otherwise the suggested cases are split into
        // valid and expired, and both sets go out in one refresh event.
        private Action<ReprescriptionSuggestedEvent> PendingReprescriptionHandler()
        {
            return represcriptionSuggestedEvent =>
            {
                if (!fittingSupport.Value.IsInFineTuning)
                {
                    return;
                }
                var validRepres = personalProfileReprescriptionHelper.ClearInvalidReprescriptionCases(ActiveFittingSessionId, represcriptionSuggestedEvent.ReprescriptionCases.Represcriptions, out var expiredRepres);
                PublishEvent(new ReprescribeSettingsRefreshSuggestedEvent
                {
                    NewReprescriptionCases = new ReprescriptionCases { Represcriptions = validRepres }, 
                    RemovedReprescriptionCases = new ReprescriptionCases { Represcriptions = expiredRepres.ToArray() }
                });
            };
        }
    }
}
