/*
 * Drives the real-ear measurement (REM) settings screen. Initialize publishes a lock event and
 * builds seven trimmer-based sections from factories. It also prepares queries for their trimmers
 * and for the master MPO and gain matrices, starts a temporary session, and activates REM on the
 * first program when instruments are connected. Program, trimmer, connection and battery events
 * then keep the sections, the two setting snapshots, command states and ToolEnabled in step. On
 * leaving, ConfirmClosing compares matrix values captured after a connection with the present ones
 * and asks whether to keep gain changes. It then restores session data or deactivates REM, and
 * CleanupAfterClosing closes the temporary session and publishes the unlock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows.Threading;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.RealEarMeasurement;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.RemSettings
{
    /// <summary>
    /// Exported as a non-singleton, so the snapshots, tokens and flags below belong to one instance
    /// of the screen.
    /// </summary>
    [Export(typeof(RemSettingsViewModelOld), IsSingleton = false)]
    public class RemSettingsViewModelOld : PhoenixViewModelBase
    {
        private readonly Lazy<IBatteryManager> batteryManager;

        private readonly Lazy<ITrimmerManager> trimmerManager;

        private readonly Lazy<IProgramManager> programManager;

        private readonly Lazy<IRealEarMeasurementManager> remManager;

        private readonly Lazy<IKnowConnectedSides> connectedSidesInfo;

        private readonly Lazy<IConfirmationService> confirmationService;

        private readonly Lazy<INotificationService> notificationService;

        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;

        private readonly Lazy<ITinnitusSupport> tinnitusSupport;

        private readonly Lazy<ISelectionSupport> selectionSupport;

        private readonly Lazy<IFittingSupport> fittingSupport;

        private readonly IRemSessionSupport remSessionSupport;

        private readonly Lazy<IUndoRedoManager> undoRedoManager;

        private readonly NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory;

        private readonly AntiFeedbackSystem.Factory antiFeedbackSystemFactory;

        private readonly AdaptationManager.Factory adaptationManagerFactory;

        private readonly FrequencyLowering.Factory frequencyLoweringFactory;

        /// <summary>
        /// Static, so every instance shares one token. The connect-instruments banner or dialog is
        /// raised with it, and later closed by it in OnConnectedSidesChanged and
        /// CleanupAfterClosing.
        /// </summary>
        private static Guid ConnectInstrumentsToken = Guid.NewGuid();

        /// <summary>
        /// Started in Initialize and again each time a connection is gained, and closed in
        /// CleanupAfterClosing. When gain is restored, its SessionId is the source of the data.
        /// </summary>
        private TemporarySessionId temporarySessionToken;

        /// <summary>
        /// Written only by the closing dialog callbacks. When true, ConfirmClosing calls
        /// RestoreSessionData instead of Deactivate.
        /// </summary>
        private bool restoreGain;

        /// <summary>
        /// One query per section, keeping only that section's trimmer namespace and name.
        /// CreateSettingsSnapshot uses these queries to collect every matching trimmer path.
        /// </summary>
        private string[] settingsTrimmerQueries;

        /// <summary>
        /// Locator name of the active program. AreSettingsChanged compares it with the XmlParamPart
        /// of each snapshot key.
        /// </summary>
        private string activeProgram;

        /// <summary>
        /// Queries for the master MPO and gain matrices. Their values decide whether leaving the
        /// tool asks about keeping gain changes.
        /// </summary>
        private string[] monitoredMatrixTrimmersQueries;

        /// <summary>
        /// Stays null until a connection is gained or REM settings are restored. While it is null,
        /// AreRelatedMatrixTrimmersChanged reports no change, so no gain question is asked.
        /// </summary>
        private IReadOnlyDictionary<string, MatrixTrimmerValue> initialMatrixTrimmerValues;

        /// <summary>
        /// Baseline of trimmer values keyed by full trimmer path. It is filled only by
        /// CreateInitialSettingsSnapshot.
        /// </summary>
        private readonly IDictionary<string, string> initialSettings = new Dictionary<string, string>();

        /// <summary>
        /// Latest trimmer values keyed by full trimmer path. The reset command is enabled only
        /// while this differs from initialSettings for the active program.
        /// </summary>
        private readonly IDictionary<string, string> currentSettings = new Dictionary<string, string>();

        private const RealEarMeasurementDefaultSetting DefaultPreset = RealEarMeasurementDefaultSetting.Starter;

        /// <summary>
        /// Read once in Initialize to set AdaptationManager.IsAvailable. Changing it afterwards
        /// does not reach the section that was already created.
        /// </summary>
        public bool ShowAdaptationManager { get; set; } = true;


        /// <summary>
        /// Filled in AddCommands with one command each for the Starter and Original presets.
        /// </summary>
        public UICommandCollection DefaultPresets { get; } = new UICommandCollection();


        /// <summary>
        /// Only stores its dependencies. The Lazy ones are resolved at their first Value access,
        /// which happens from Initialize onward.
        /// </summary>
        [ImportingConstructor]
        public RemSettingsViewModelOld(Lazy<IBatteryManager> batteryManager, Lazy<ITrimmerManager> trimmerManager, Lazy<IProgramManager> programManager, Lazy<IRealEarMeasurementManager> remManager, Lazy<IKnowConnectedSides> connectedSidesInfo, Lazy<IConfirmationService> confirmationService, Lazy<INotificationService> notificationService, Lazy<ITemporarySessionManager> temporarySessionManager, Lazy<ITinnitusSupport> tinnitusSupport, IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IFittingSupport> fittingSupport, IRemSessionSupport remSessionSupport, Lazy<IUndoRedoManager> undoRedoManager, NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory, AntiFeedbackSystem.Factory antiFeedbackSystemFactory, AdaptationManager.Factory adaptationManagerFactory, FrequencyLowering.Factory frequencyLoweringFactory)
            : base(viewModelSupport)
        {
            this.batteryManager = batteryManager;
            this.trimmerManager = trimmerManager;
            this.programManager = programManager;
            this.remManager = remManager;
            this.connectedSidesInfo = connectedSidesInfo;
            this.confirmationService = confirmationService;
            this.notificationService = notificationService;
            this.temporarySessionManager = temporarySessionManager;
            this.tinnitusSupport = tinnitusSupport;
            this.selectionSupport = selectionSupport;
            this.fittingSupport = fittingSupport;
            this.remSessionSupport = remSessionSupport;
            this.undoRedoManager = undoRedoManager;
            this.noiseSuppressionTrimmerFactory = noiseSuppressionTrimmerFactory;
            this.antiFeedbackSystemFactory = antiFeedbackSystemFactory;
            this.adaptationManagerFactory = adaptationManagerFactory;
            this.frequencyLoweringFactory = frequencyLoweringFactory;
        }

        /// <summary>
        /// The seven section properties stay null until Initialize assigns them. SubscribeToEvents,
        /// UnsubscribeFromEvents and InitializeData dereference all of them, so none of these may
        /// run earlier.
        /// </summary>
        public TrimmerBasedHierarchicalUIData NoiseManagement { get; private set; }


        public TrimmerBasedHierarchicalUIData NoiseReductionSimple { get; private set; }


        public TrimmerBasedHierarchicalUIData NoiseReductionComplex { get; private set; }


        public TrimmerBasedHierarchicalUIData BeamFormerPattern { get; private set; }


        public TrimmerBasedHierarchicalUIData AntiFeedbackSystem { get; private set; }


        public TrimmerBasedHierarchicalUIData AdaptationManager { get; private set; }


        public TrimmerBasedHierarchicalUIData FrequencyLowering { get; private set; }


        /// <summary>
        /// Only the Id of this command matters. ResetToSelectedPreset maps that Id to the preset it
        /// applies.
        /// </summary>
        public UICommand SelectedDefaultPreset
        {
            get { return GetBackingValue<UICommand>(); }
            set { SetBackingValue(value); }
        }


        /// <summary>
        /// Set in Initialize and on every connected-sides change. It gates the preset and reset
        /// commands, REM activation and the deactivation warning.
        /// </summary>
        public bool HasConnectedInstruments
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }


        public UICommand DefaultCommand { get; set; }


        public UICommand HelpCommand { get; set; }


        public bool ShowRemLauncherView { get; set; }

        public bool UseNotificationBanners { get; set; }

        /// <summary>
        /// Becomes false only when fitting in the charger is supported and some side reports
        /// charging.
        /// </summary>
        public bool ToolEnabled
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Re-reads the sections and refreshes only the current snapshot. The initial baseline is
        /// kept, so differences from it stay visible to the reset command.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            UpdateToolEnabledBasedOnBatteryChargingState();
            InitializeData();
            CreateCurrentSettingsSnapshot();
        }

        /// <summary>
        /// All handlers run on the publisher's thread. The section subscriptions need the sections
        /// that Initialize creates.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            SubscribeToEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.SameAsPublisher);
            SubscribeToEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged, EventThread.SameAsPublisher);

#pragma warning disable MVVMPractices, ApplicationServices
            NoiseManagement.SubscribeToEvents();
            NoiseReductionSimple.SubscribeToEvents();
            NoiseReductionComplex.SubscribeToEvents();
            BeamFormerPattern.SubscribeToEvents();
            this.AntiFeedbackSystem.SubscribeToEvents();
            this.AdaptationManager.SubscribeToEvents();
            this.FrequencyLowering.SubscribeToEvents();
#pragma warning restore MVVMPractices, ApplicationServices

            SubscribeToEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished, EventThread.SameAsPublisher);
            SubscribeToEvent<RemSettingsRestoredEvent>(OnRemSettingsRestored, EventThread.SameAsPublisher);
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.SameAsPublisher);
            SubscribeToEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged, EventThread.SameAsPublisher);
            base.SubscribeToEvents();
        }

        /// <summary>
        /// Mirrors SubscribeToEvents handler for handler, including the seven sections.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            UnsubscribeFromEvent<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);

            UnsubscribeFromEvent<ConnectedSidesChangedEvent>(OnConnectedSidesChanged);

#pragma warning disable MVVMPractices, ApplicationServices
            NoiseManagement.UnsubscribeFromEvents();
            NoiseReductionSimple.UnsubscribeFromEvents();
            NoiseReductionComplex.UnsubscribeFromEvents();
            BeamFormerPattern.UnsubscribeFromEvents();
            this.AntiFeedbackSystem.UnsubscribeFromEvents();
            this.AdaptationManager.UnsubscribeFromEvents();
            this.FrequencyLowering.UnsubscribeFromEvents();
#pragma warning restore MVVMPractices, ApplicationServices

            UnsubscribeFromEvent<ClosingSessionFinishedEvent>(OnClosingSessionFinished);
            UnsubscribeFromEvent<RemSettingsRestoredEvent>(OnRemSettingsRestored);
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<BatteryChargingStateChangedEvent>(OnBatteryChargingStateChanged);
            base.UnsubscribeFromEvents();
        }

        public override void Initialize()
        {
            // The lock is published before anything else. CleanupAfterClosing publishes the
            // matching unlock.
            PublishEvent(new NoahOfficeLockableEvent
            {
                NoahEventAction = NoahEventAction.SetLocked
            });

            // The string passed to the noise suppression factory selects which trimmer section it
            // builds. The other three factories take no argument.
            this.NoiseManagement = noiseSuppressionTrimmerFactory("RemNoiseManagement");
            this.NoiseReductionSimple = noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInSimple");
            this.NoiseReductionComplex = noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInComplex");
            this.BeamFormerPattern = noiseSuppressionTrimmerFactory("RemBeamFormerPattern");
            this.AntiFeedbackSystem = antiFeedbackSystemFactory();
            this.AdaptationManager = adaptationManagerFactory();
            // Availability is set right after creation, before the section is first initialized.
            this.AdaptationManager.IsAvailable = ShowAdaptationManager;
            this.FrequencyLowering = frequencyLoweringFactory();

            // Each query is rebuilt from just two parts of a section's path, its namespace and
            // name, with the first three parts left null. It therefore matches that trimmer
            // wherever those other parts differ.
            this.settingsTrimmerQueries = new string[]
            {
                TrimmerPath.Create(null, null, null, TrimmerPath.GetPart(this.NoiseManagement.Path, TrimmerPathKey.TrimmerNameSpace), TrimmerPath.GetPart(this.NoiseManagement.Path, TrimmerPathKey.TrimmerName)),
                TrimmerPath.Create(null, null, null, TrimmerPath.GetPart(this.NoiseReductionSimple.Path, TrimmerPathKey.TrimmerNameSpace), TrimmerPath.GetPart(this.NoiseReductionSimple.Path, TrimmerPathKey.TrimmerName)),
                TrimmerPath.Create(null, null, null, TrimmerPath.GetPart(this.NoiseReductionComplex.Path, TrimmerPathKey.TrimmerNameSpace), TrimmerPath.GetPart(this.NoiseReductionComplex.Path, TrimmerPathKey.TrimmerName)),
                TrimmerPath.Create(null, null, null, TrimmerPath.GetPart(this.BeamFormerPattern.Path, TrimmerPathKey.TrimmerNameSpace), TrimmerPath.GetPart(this.BeamFormerPattern.Path, TrimmerPathKey.TrimmerName)),
                TrimmerPath.Create(null, null, null, TrimmerPath.GetPart(this.AntiFeedbackSystem.Path, TrimmerPathKey.TrimmerNameSpace), TrimmerPath.GetPart(this.AntiFeedbackSystem.Path, TrimmerPathKey.TrimmerName)),
                TrimmerPath.Create(null, null, null, TrimmerPath.GetPart(this.AdaptationManager.Path, TrimmerPathKey.TrimmerNameSpace), TrimmerPath.GetPart(this.AdaptationManager.Path, TrimmerPathKey.TrimmerName)),
                TrimmerPath.Create(null, null, null, TrimmerPath.GetPart(this.FrequencyLowering.Path, TrimmerPathKey.TrimmerNameSpace), TrimmerPath.GetPart(this.FrequencyLowering.Path, TrimmerPathKey.TrimmerName)),
            };

            // Both queries are under the master system part in namespace Gain: one for MPO, one
            // for Gain.
            this.monitoredMatrixTrimmersQueries = new string[]
            {
                TrimmerPath.Create(SystemPart.Master, null, null, "Gain", "MPO"),
                TrimmerPath.Create(SystemPart.Master, null, null, "Gain", "Gain")
            };

            // Read once, so REM activation and the tinnitus check below use the same session id.
            var activeFittingSessionId = fittingSupport.Value.SessionId;
            // The active program is set before the sections are initialized, so AreSettingsChanged
            // has a program to filter by as soon as the reset command is queried.
            UpdateActiveProgram();
            InitializeData();

            var connectedSides = this.connectedSidesInfo.Value.ConnectedSides;
            // Any single connected side counts as connected.
            this.HasConnectedInstruments = connectedSides.Any();

            base.Initialize();

            // The tool entry is reported before the temporary session starts. ConfirmClosing later
            // consults HasAnySideBeenDisconnected on the same object.
            this.remSessionSupport.EnteredRemTool();
            // The temporary session starts whether or not instruments are connected.
            this.temporarySessionToken = this.temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.RemSettings, false, null);
            if (this.HasConnectedInstruments)
            {
                // Activation always uses the first program slot and the Starter preset, whatever
                // SelectedDefaultPreset holds.
                this.remManager.Value.Activate(activeFittingSessionId, ProgramSlot.First, RealEarMeasurementDefaultSetting.Starter);
            }

            // The connect prompt is suppressed when nothing is connected but the first tinnitus
            // program has its microphone muted.
            var isFirstProgramMicrophoneMuted = IsMicrophoneMutedOnFirstProgram(activeFittingSessionId);
            if (!this.HasConnectedInstruments && !isFirstProgramMicrophoneMuted)
            {
                // The banner and the modal dialog both carry ConnectInstrumentsToken, so either
                // one can be closed once a side connects.
                if (this.UseNotificationBanners)
                {
                    this.notificationService.Value.RequestNotification(
                        new Dictionary<string, Action>
                        {
                            ["Connect"] = () => TryExecuteCommand("MenuAndToolBar.Connect")
                        },
                        "String.Common.Notification.ConnectInstruments.Message",
                        Severity.Info,
                        ConnectInstrumentsToken
                    );
                }
                else
                {
                    // The modal is queued at Normal dispatcher priority instead of being shown
                    // inline, so Initialize completes before the dialog appears.
                    BeginInvoke(() =>
                    {
                        this.confirmationService.Value.Builder()
                            .WithCommands(new Dictionary<string, Action> { ["Ok"] = () => { } })
                            .WithTitleAndContentKeys("String.RemSettings.Confirmation.ConnectInstruments.Title", "String.RemSettings.Confirmation.ConnectInstruments.Message")
                            .WithSeverity(Severity.Info)
                            .WithToken(ConnectInstrumentsToken)
                            .ShowModal();
                    }, DispatcherPriority.Normal);
                }
            }

            // Runs last, so the battery charging state decides ToolEnabled after everything else
            // is set up.
            UpdateToolEnabledBasedOnBatteryChargingState();
        }

        protected override void RegisterConditions()
        {
            base.RegisterConditions();
            // IsRemToolActive simply mirrors the HI_Connected condition.
            RegisterCondition("IsRemToolActive", _ => EvaluateCondition("HI_Connected"));
        }

        private bool IsMicrophoneMutedOnFirstProgram(string sessionId)
        {
            // False whenever tinnitus is unsupported. Otherwise it is the muted state of the
            // FirstProgramWithTinnitus slot.
            return this.tinnitusSupport.Value.IsTinnitusSupported(sessionId) 
                   && this.tinnitusSupport.Value.IsMicrophoneMuted(sessionId, ProgramSlot.FirstProgramWithTinnitus);
        }

        public override void CleanupAfterClosing()
        {
            this.temporarySessionManager.Value.CloseTemporarySession(this.temporarySessionToken);
            PublishEvent(new NoahOfficeLockableEvent
            {
                NoahEventAction = NoahEventAction.SetUnlocked
            });

            if (this.UseNotificationBanners)
            {
                // Only banners are closed here. A modal connect dialog is closed only from
                // OnConnectedSidesChanged.
                this.notificationService.Value.CloseNotifications(ConnectInstrumentsToken);
            }

            base.CleanupAfterClosing();
        }

        public override bool ConfirmClosing(string[] statesToEnter)
        {
#pragma warning disable MVVMPractices // not storable in the business layer
            // The dialog callbacks below write canClose and restoreGain, and the closing logic
            // reads them afterwards.
            var canClose = true;

            // The gain question is considered only if a side was disconnected during the tool, or
            // if CanShowDeactivationWarning holds.
            if (this.remSessionSupport.HasAnySideBeenDisconnected || CanShowDeactivationWarning())
            {
                // This member is also influenced by (lowering of) MPO
                if (AreRelatedMatrixTrimmersChanged())
                {
                    // With SaveRemData enabled, a radio-button dialog is shown. Ok sets
                    // restoreGain to whether the discard option is checked, and since accept
                    // starts checked, pressing Ok straight away keeps the changes.
                    if (IsFeatureEnabled(FeatureName.SaveRemData))
                    {
                        var acceptChangesCmd = new UICommand(() => { }) { Id = "AcceptChanges", IsChecked = true, LabelKey = "String.LeaveRemTool.SaveGain.Accept" };
                        var revertChangesCmd = new UICommand(() => { }) { Id = "RevertChanges", LabelKey = "String.LeaveRemTool.SaveGain.Discard" };

                        confirmationService.Value.Builder()
                            .WithCommands(new Dictionary<string, Action>
                            {
                                ["Ok"] = () => { restoreGain = revertChangesCmd.IsChecked; },
                                ["Cancel"] = () => { canClose = false; }
                            })
                            .WithTitleAndContentKeys(
                                "String.LeaveRemTool.SaveGain.Title",
                                "String.LeaveRemTool.SaveGain.Content")
                            .WithSeverity(Severity.Warning)
                            .MakePrimary("Ok")
                            .WithRadioButtons(new UICollection<IPhoenixCommand> { acceptChangesCmd, revertChangesCmd })
                            .ShowModal();
                    }
                    else
                    {
                        // Without the feature, a three-way confirmation keyed LeaveRemToolView is
                        // used. Accept keeps gain, Discard restores it, and Cancel blocks closing.
                        confirmationService.Value.RequestConfirmation("LeaveRemToolView", new Dictionary<string, Action>
                        {
                            ["Accept"] = () => { restoreGain = false; },
                            ["Discard"] = () => { restoreGain = true; },
                            ["Cancel"] = () => { canClose = false; }
                        }, Severity.Warning, true);
                    }
                }
            }

            // Call the remManager to deactivate REM.
            if (canClose && base.ConfirmClosing())
            {
                // Restoring copies data from the temporary session into the fitting session.
                // Otherwise REM is simply deactivated for the fitting session.
                if (restoreGain)
                {
                    this.remManager.Value.RestoreSessionData(this.temporarySessionToken.SessionId, fittingSupport.Value.SessionId);
                }
                else
                {
                    this.remManager.Value.Deactivate(fittingSupport.Value.SessionId);
                }
            }

            // Closing proceeds only if the dialog was not cancelled and the base class agrees.
            return canClose && base.ConfirmClosing();
#pragma warning restore MVVMPractices // not storable in the business layer
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // Enabled only while connected and while the current snapshot differs from the initial
            // one. It is refreshed after each snapshot and each program change.
            this.DefaultCommand = new UICommand(ResetToSelectedPreset, () => this.HasConnectedInstruments && this.AreSettingsChanged())
            {
                Id = "Default",
                LabelKey = "String.RemSettings.Command.ResetSettings.Label",
                DescriptionKey = "String.RemSettings.Command.ResetSettings.Description"
            };

            // Wraps the base OpenHelp command and places the button on the right.
            this.HelpCommand = new UICommand((ICommand)base.GetCommand("OpenHelp")) { Id = "Help", LabelKey = "String.Common.Command.Help.Label", Alignment = ButtonAlignment.Right };

            // Each preset command applies its preset immediately, without going through
            // SelectedDefaultPreset, and is enabled only while instruments are connected.
            this.DefaultPresets.Add(new UICommand(() => ResetToPreset(RealEarMeasurementDefaultSetting.Starter), () => this.HasConnectedInstruments) { Id = GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.Starter), LabelKey = GetDefaultRemSettingsCommandLabelKey(RealEarMeasurementDefaultSetting.Starter) });
            this.DefaultPresets.Add(new UICommand(() => ResetToPreset(RealEarMeasurementDefaultSetting.Original), () => this.HasConnectedInstruments) { Id = GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.Original), LabelKey = GetDefaultRemSettingsCommandLabelKey(RealEarMeasurementDefaultSetting.Original) });
            // The selection is found by Id, so it starts on the Starter command.
            this.SelectedDefaultPreset = this.DefaultPresets.FirstOrDefault(preset => preset.Id == GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.Starter));
        }

        private static string GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting defaultPreset)
        {
            // The enum name is interpolated, so Starter gives
            // "RemSettings.Command.Default.Starter".
            return $"RemSettings.Command.Default.{defaultPreset}";
        }

        private static string GetDefaultRemSettingsCommandLabelKey(RealEarMeasurementDefaultSetting defaultPreset)
        {
            // For example, Original gives "String.RemSettings.Command.Default.Original.Label".
            return $"String.RemSettings.Command.Default.{defaultPreset}.Label";
        }

        private void ResetToSelectedPreset()
        {
            // Don't "switch" on a UICommand object, because we would then rely upon the UICommand.Equals implementation 
            // which is obfuscated. If something were to change in there, that would be hard to find.
            var preset = RealEarMeasurementDefaultSetting.Starter;
            // An Id that matches neither preset leaves the Starter default in place.
            if (this.SelectedDefaultPreset.Id == GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.Starter))
            {
                preset = RealEarMeasurementDefaultSetting.Starter;
            }
            else if (this.SelectedDefaultPreset.Id == GetDefaultRemSettingsCommandId(RealEarMeasurementDefaultSetting.Original))
            {
                preset = RealEarMeasurementDefaultSetting.Original;
            }

            ResetToPreset(preset);
        }

        private void ResetToPreset(RealEarMeasurementDefaultSetting preset)
        {
            var activeSides = this.selectionSupport.Value.AvailableSides;
            // The undo name combines the format key, all available sides and the preset's label
            // key.
            var undoActionName = UndoRedoActionHelper.GetUndoRedoActionName(null, "String.UndoRedo.RemSettings.Default.Format(Value)", activeSides.ToArray(), new string[] { GetDefaultRemSettingsCommandLabelKey(preset) });
            // The undo action is opened before the preset is applied, so the preset change is
            // recorded under this name.
            this.undoRedoManager.Value.CreateUndoAction(this.fittingSupport.Value.SessionId, undoActionName);
            this.remManager.Value.SetDefaultRemSettings(this.fittingSupport.Value.SessionId, ProgramSlot.First, preset);
        }

        public override string HelpId => "Help.23_Fitting_REM";

#pragma warning restore MVVMPractices // not storable in the business layer

        /// <summary>
        /// Traced: not connected gives false; connected without tinnitus support gives true. With
        /// tinnitus support, it is true if any program slot is unmuted, for example three programs
        /// with slots 0 and 1 muted and slot 2 not; it is false if all are muted.
        /// </summary>
        private bool CanShowDeactivationWarning()
        {
            if (this.HasConnectedInstruments)
            {
                var activeFittingSessionId = this.fittingSupport.Value.SessionId;
                var tinnitusSupported = this.tinnitusSupport.Value.IsTinnitusSupported(activeFittingSessionId);
                if (tinnitusSupported)
                {
                    // The program count is taken from the configuration of the first available
                    // side.
                    var program = this.programManager.Value.GetCurrentConfiguration(activeFittingSessionId).Value(this.selectionSupport.Value.AvailableSides.First());
                    for (int index = 0; index < program.Programs.Length; index++)
                    {
                        if (!this.tinnitusSupport.Value.IsMicrophoneMuted(activeFittingSessionId, index.ToProgramSlot()))
                        {
                            return true;
                        }
                    }

                    return false;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Re-reads all seven sections. It runs at Initialize, on a settings requery, on a program
        /// change and when a connection is gained.
        /// </summary>
        private void InitializeData()
        {
            this.NoiseManagement.Initialize();
            this.NoiseReductionSimple.Initialize();
            this.NoiseReductionComplex.Initialize();
            this.BeamFormerPattern.Initialize();
            this.AntiFeedbackSystem.Initialize();
            this.AdaptationManager.Initialize();
            this.FrequencyLowering.Initialize();
        }

        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            // Events for other fitting sessions are ignored.
            if (e.FittingSessionId != this.fittingSupport.Value.SessionId)
            {
                return;
            }

            UpdateActiveProgram();

            // Reselect the trimmers to match the new active program
            InitializeData();
            this.DefaultCommand.Refresh();
        }

        /// <summary>
        /// Virtual, so a subclass can change how trimmer changes update the current snapshot.
        /// </summary>
        protected virtual void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId != this.ActiveFittingSessionId)
            {
                return;
            }

            // Make a snapshot when verb changes occur, not all user-driven updates of values are received here
            if (AreSettingsAffectedByTrimmerChanged(e.TrimmerPath))
            {
                CreateCurrentSettingsSnapshot();
            }
        }

        private void OnBatteryChargingStateChanged(BatteryChargingStateChangedEvent e)
        {
            // Only battery events for the active fitting session change ToolEnabled.
            if (this.ActiveFittingSessionId.Equals(e.FittingSessionId))
            {
                UpdateToolEnabledBasedOnBatteryChargingState();
            }
        }

        private void OnConnectedSidesChanged(ConnectedSidesChangedEvent e)
        {
            // Once a side connects, the pending connect prompt is closed in whichever form it was
            // shown.
            this.HasConnectedInstruments = e.IsAnySideConnected();

            if (this.HasConnectedInstruments)
            {
                if (this.UseNotificationBanners)
                {
                    this.notificationService.Value.CloseNotifications(ConnectInstrumentsToken);
                }
                else
                {
                    this.confirmationService.Value.CloseConfirmations(ConnectInstrumentsToken);
                }
            }

            // Every command is refreshed, because their enabled states depend on
            // HasConnectedInstruments.
            foreach (var command in this.Commands)
            {
                command.Refresh();
            }

            // The rest runs only when a connection was gained, not on a disconnection or other
            // change.
            if (!e.GainedConnection())
            {
                return;
            }

            // Transfer the current REM history to the fitting instrument
            if (this.temporarySessionToken != null)
            {
                this.temporarySessionManager.Value.CloseTemporarySession(this.temporarySessionToken);
                this.temporarySessionToken = null;
            }

            // REM is deactivated before the matrix baseline is read and reactivated afterwards.
            // The baseline therefore holds the values from between those two calls, and
            // ConfirmClosing later compares against them.
            this.remManager.Value.Deactivate(this.ActiveFittingSessionId);
            this.initialMatrixTrimmerValues = GetMonitoredMatrixBasedTrimmerValues();
            InitializeData();

            // A fresh temporary session is started before REM is activated again on the first
            // program with the Starter preset.
            this.temporarySessionToken = this.temporarySessionManager.Value.StartTemporarySession(TemporarySessionOwner.CommonOwners.RemSettings, false, null);
            this.remManager.Value.Activate(this.ActiveFittingSessionId, ProgramSlot.First, RealEarMeasurementDefaultSetting.Starter);
        }

        private void OnClosingSessionFinished(ClosingSessionFinishedEvent e)
        {
            // An aborted close means ConfirmClosing had already restored or deactivated REM, so
            // REM is activated again here.
            if (e.Result == ClosingSessionFinishedResult.Aborted)
            {
                // We did not exit REM, so reactivate the REM section
                this.remManager.Value.Activate(fittingSupport.Value.SessionId, ProgramSlot.First, RealEarMeasurementDefaultSetting.Starter);
            }
        }

        private void OnRemSettingsRestored(RemSettingsRestoredEvent e)
        {
            if (e.FittingSessionId != this.ActiveFittingSessionId)
            {
                return;
            }

            // When the rem settings are restored, TrimmerChanged event is not generated. At this point, 'initialMatrixTrimmerValues' should be null due to previous OnConnectedSides event
            if (initialMatrixTrimmerValues == null)
            {
                // An existing baseline, such as one captured after a connection was gained, is
                // kept; a baseline is captured here only if none exists yet.
                initialMatrixTrimmerValues = GetMonitoredMatrixBasedTrimmerValues();
            }

            // Extra initiailization following receipt of rem settings when they are transferred to PC
            CreateInitialSettingsSnapshot();
        }

        private bool AreRelatedMatrixTrimmersChanged()
        {
            // initialMatrixTrimmerValues should not be null here, because the REM tool should have been entered
            // while there were already connected sides.
            if (this.initialMatrixTrimmerValues == null)
            {
                return false;
            }

            var currentValues = GetMonitoredMatrixBasedTrimmerValues();

            var currentKeys = currentValues.Keys.OrderBy(v => v).ToArray();

            // If the sorted key sets differ, an exception is thrown instead of a result being
            // returned.
            if (!this.initialMatrixTrimmerValues.Keys.OrderBy(v => v).ToArray().SequenceEqual(currentKeys))
            {
                throw new InvalidOperationException("The set of available trimmers differs between the moment of initialization and leaving the tool, which was unexpected");
            }

            // True if any path's value differs by Equals. For example, with keys A and B, A
            // unchanged and B changed, the result is true.
            return this.initialMatrixTrimmerValues.Select(initialValueKvp =>
            {
                var currentValue = currentValues[initialValueKvp.Key];

                return !initialValueKvp.Value.Equals(currentValue);
            }).Any(x => x);
        }

        private IReadOnlyDictionary<string, MatrixTrimmerValue> GetMonitoredMatrixBasedTrimmerValues()
        {
            // The capacity allows two values per query, which is four for the two monitored
            // queries.
            var result = new List<MatrixTrimmerValue>(this.monitoredMatrixTrimmersQueries.Length * 2);

            foreach (var monitoredTrimmer in this.monitoredMatrixTrimmersQueries)
            {
                var x = GetMatrixTrimmerValue(monitoredTrimmer);
                result.AddRange(x);
            }

            // Keyed by each value's Path, so a path returned by both queries would make
            // ToDictionary throw.
            return result.ToDictionary(x => x.Path, x => x);
        }

        private IEnumerable<MatrixTrimmerValue> GetMatrixTrimmerValue(string trimmerQuery)
        {
            // The query is first resolved to concrete trimmer paths in the fitting session. Their
            // matrix values are then copied into new MatrixTrimmerValue objects holding Value,
            // Path and Grid.
            var trimmerPaths = this.trimmerManager.Value.QueryTrimmerPaths(this.fittingSupport.Value.SessionId, trimmerQuery);
            return this.trimmerManager.Value.GetMatrixTrimmers(this.fittingSupport.Value.SessionId, trimmerPaths).Select(x => new MatrixTrimmerValue() { Value = x.Value, Path = x.Path, Grid = x.Grid });
        }

        private void CreateInitialSettingsSnapshot()
        {
            CreateSettingsSnapshot(this.initialSettings);
            CreateSettingsSnapshot(this.currentSettings);
            this.DefaultCommand.Refresh();
        }

        private void CreateCurrentSettingsSnapshot()
        {
            CreateSettingsSnapshot(this.currentSettings);
            this.DefaultCommand.Refresh();
        }

        private void CreateSettingsSnapshot(IDictionary<string, string> settings)
        {
            // The dictionary is cleared first, so trimmers that are no longer found disappear from
            // the snapshot. A path returned by two queries keeps the last value read.
            settings.Clear();

            settingsTrimmerQueries.ForEach(trimmerQuery =>
            {
                var trimmerPaths = this.trimmerManager.Value.QueryTrimmerPaths(this.fittingSupport.Value.SessionId, trimmerQuery);
                this.trimmerManager.Value.GetTrimmers(this.fittingSupport.Value.SessionId, trimmerPaths).ForEach(trimmer =>
                {
                    settings[trimmer.Path] = trimmer.Value;
                });
            });
        }

        /// <summary>
        /// Compares trimmer names and ignores the other path parts. A change to a baseline trimmer
        /// on any side or program therefore counts as affecting the settings.
        /// </summary>
        private bool AreSettingsAffectedByTrimmerChanged(string[] changedTrimmerPaths)
        {
            // Since each instrument has its own set of trimmers, we need to strip the the ParameterPart from the path
            static string GetLocalTrimmerPath(string path)
            {
                // For example, a path with namespace Gain and name MPO reduces to "Gain.MPO".
                return TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerNameSpace) + "." + TrimmerPath.GetPart(path, TrimmerPathKey.TrimmerName);
            }

            var initialTrimmerPaths = this.initialSettings.Select(setting => GetLocalTrimmerPath(setting.Key));
            var changedTrimmerLocalPaths = changedTrimmerPaths.Select(path => GetLocalTrimmerPath(path));

            // Compare the originating (local) and changed trimmerInfo paths. 
            // Warning: only XML ParamPart is taken as set in initialize
            return initialTrimmerPaths.Intersect(changedTrimmerLocalPaths).Any();
        }

        private bool AreSettingsChanged()
        {
            // Only keys whose XmlParamPart equals the active program, or is null, are compared.
            return this.currentSettings
                .Where(setting => (TrimmerPath.GetPart(setting.Key, TrimmerPathKey.XmlParamPart) == this.activeProgram) || (TrimmerPath.GetPart(setting.Key, TrimmerPathKey.XmlParamPart) == null))
                .Any(setting =>
                {
                    // A key missing from initialSettings leaves original as null. Equals then
                    // returns false, so the key counts as changed.
                    this.initialSettings.TryGetValue(setting.Key, out var original);
                    return !setting.Value.Equals(original);
                });
        }

        private void UpdateActiveProgram()
        {
            // Stores the active program's locator name for the XmlParamPart filter in
            // AreSettingsChanged.
            this.activeProgram = programManager.Value.GetActiveProgram(ActiveFittingSessionId).ToLocatorName();
        }

        private void UpdateToolEnabledBasedOnBatteryChargingState()
        {
            // If fitting in the charger is not supported, the tool is always enabled.
            if (!EvaluateCondition("IsFittingInTheChargerSupported"))
            {
                ToolEnabled = true;
                return;
            }

            // A single charging side disables the tool. For example, charging states false and
            // true give ToolEnabled false.
            ToolEnabled = !batteryManager.Value.IsBatteryCharging(this.ActiveFittingSessionId).Any(charging => charging);
        }
    }
}
