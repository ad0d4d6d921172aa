/*
 * Shared base for Verifit measurement steps. It tracks which ears are muted, builds one checkable
 * command per input level of the step's MeasurementType, and keeps those commands, the local
 * SelectedLevels list and the state manager's selected input levels in agreement. Initialize reads
 * the mute state of both ears and then calls Refresh, which either refreshes command states during
 * measuring or connecting or leaves the buttons to the subclass's HandleButtons. Events are
 * subscribed only while the step is active: a device-uncalibrated event for the current session
 * raises a warning with Retry and Ok, and a completed configuration flow rebuilds the level
 * commands.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.DetectConnectManager;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AutoFit;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.RemSettings;

namespace Galmeria.Phoenix.GenieViews.Verifit
{
    using FrequencyLowering = Galmeria.Phoenix.GenieViews.RemSettings.FrequencyLowering; // the REM feature (not the namespace GenieViews.FrequencyLowering)
    using Level = Galmeria.Phoenix.BusinessLogic.Level; // the input level IClfsManager/IVerifitStateManager exchange
    public abstract class VerifitMeasurementStepViewModelBase : VerifitStepViewModelBase, IRefreshable
    {
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IVerifitStateManager> stateManager;
        private readonly Lazy<IVerifitConfigurationFlow> verifitConfigurationFlow;
        private readonly Lazy<IConfirmationService> confirmationService;
        private readonly NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory;
        private readonly AntiFeedbackSystem.Factory antiFeedbackSystemFactory;
        private readonly FrequencyLowering.Factory frequencyLoweringFactory;
        private readonly AdaptationManager.Factory adaptationManagerFactory;
        private readonly Lazy<IMuteSupport> muteSupport;
        protected Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager;
        /// <summary>
        /// Per-ear mute flags, seeded in Initialize and updated per side by MuteStatusChangedEvent;
        /// if either ear is muted, the uncalibrated-device dialog is not shown.
        /// </summary>
        private readonly Sideable<bool> isHiMuted = new Sideable<bool>();
        /// <summary>
        /// Set once UpdateMeasurementLevels has built the InputLevels commands. While it is true,
        /// later updates keep the existing commands and skip the simulation-level fallback;
        /// OnConfigurationFlowCompleted clears it to force a rebuild.
        /// </summary>
        private bool levelsCreated;


        protected VerifitMeasurementStepViewModelBase(Lazy<IVerifitStateManager> stateManager,
            Lazy<ISortingService> sortingService, Lazy<IVerifitConfigurationFlow> verifitConfigurationFlow,
            Lazy<IConnectManager> connectionManager, Lazy<IClfsManager> clfsManager,
            Lazy<IConfirmationService> confirmationService, Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport,
            Lazy<IFittingSupport> fittingSupport, Lazy<IVerifitSupport> verifitSupport,
            NoiseSuppressionTrimmer.Factory noiseSuppressionTrimmerFactory, AntiFeedbackSystem.Factory antiFeedbackSystemFactory,
            FrequencyLowering.Factory frequencyLoweringFactory, AdaptationManager.Factory adaptationManagerFactory,
            Lazy<IMuteSupport> muteSupport, Lazy<IAutoFitPreferenceManager> autoFitPreferenceManager) : base(
            stateManager, temporarySessionManager, viewModelSupport,
            selectionSupport, fittingSupport, verifitSupport)
        {
            this.sortingService = sortingService;
            this.stateManager = stateManager;
            this.verifitConfigurationFlow = verifitConfigurationFlow;
            this.confirmationService = confirmationService;
            this.noiseSuppressionTrimmerFactory = noiseSuppressionTrimmerFactory;
            this.antiFeedbackSystemFactory = antiFeedbackSystemFactory;
            this.frequencyLoweringFactory = frequencyLoweringFactory;
            this.adaptationManagerFactory = adaptationManagerFactory;
            this.muteSupport = muteSupport;
            this.autoFitPreferenceManager = autoFitPreferenceManager;
            ConnectionManager = connectionManager;
            ClfsManager = clfsManager;
        }

        /// <summary>
        /// Chooses which input levels, simulation levels and start checks apply, and forms part of
        /// every level command id.
        /// </summary>
        protected abstract MeasurementType MeasurementType { get; }
        /// <summary>
        /// Subclass hook, called by Refresh when nothing is measuring or connecting, and on a
        /// DeviceConnectedEvent for this session.
        /// </summary>
        protected abstract void HandleButtons();
        protected Lazy<IConnectManager> ConnectionManager { get; }
        protected Lazy<IClfsManager> ClfsManager { get; }
        /// <summary>
        /// While true, uncalibrated-device dialogs are suppressed.
        /// </summary>
        protected bool StopPending { get; set; }

        /// <summary>
        /// Mirror of the checked level commands; rebuilt by UpdateMeasurementLevels and adjusted by
        /// SelectLevel and PersistCheckedState.
        /// </summary>
        protected List<Level> SelectedLevels { get; } = new List<Level>();
        /// <summary>
        /// Re-read from ClfsManager when a measurement starts and when equalization starts or
        /// finishes.
        /// </summary>
        protected bool MeasurementCanBeStopped { get; private set; }

        /// <summary>
        /// Whether the start/stop commands of a side are offered: every ear of the side has an instrument (as the AutoFit
        /// steps' HasInstrument; the manual and automatic Verifit steps ask it for Left, Right and Both).
        /// </summary>
        protected bool IsStartStopAvailable(Side side)
        {
            // If ToStrictSides yields no sides, All returns true.
            return side.ToStrictSides().All(SelectionSupport.Value.HasInstrument);
        }

        protected override string FloatingGraphName => null;
        /// <summary>
        /// Level commands filled by UpdateMeasurementLevels. Each Id ends in the level key, which
        /// UpdateMeasurementLevels relies on when it maps checked commands back to levels.
        /// </summary>
        public UICollection<UICommand> InputLevels { get; } = new UICommandCollection();

        public override void Initialize()
        {
            base.Initialize();
            // The mute flags are read before Refresh and before any uncalibrated event can arrive,
            // so dialog suppression has a starting state.
            isHiMuted.Left = muteSupport.Value.IsMuted(FittingSupport.Value.SessionId, StrictSide.Left);
            isHiMuted.Right = muteSupport.Value.IsMuted(FittingSupport.Value.SessionId, StrictSide.Right);
            Refresh();
        }

        protected override void OnMeasurementStarted()
        {
            base.OnMeasurementStarted();
            MeasurementCanBeStopped = ClfsManager.Value.CanStopMeasurement(FittingSupport.Value.SessionId);
        }

        /// <summary>
        /// Builds new feature objects on every read. Each is initialized, ordered by Id through the
        /// sorting service under the AutoFitReportRemFeatures key, and kept only if IsAvailable;
        /// availability is therefore read from initialized objects.
        /// </summary>
        protected IEnumerable<TrimmerBasedHierarchicalUIData> RemFeatures
        {
            get
            {
                var features = new TrimmerBasedHierarchicalUIData[] // the element type (the features are different subclasses)
                {
                    noiseSuppressionTrimmerFactory("RemNoiseManagement"),
                    noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInSimple"),
                    noiseSuppressionTrimmerFactory("RemNoiseReductionAttenuationInComplex"),
                    noiseSuppressionTrimmerFactory("RemBeamFormerPattern"),
                    antiFeedbackSystemFactory(),
                    frequencyLoweringFactory(),
                    adaptationManagerFactory()
                };
                features.ForEach(feature => feature.Initialize());
                return sortingService.Value.Sort("AutoFitReportRemFeatures", features, feature => feature.Id)
                    .Where(c => c.IsAvailable).ToArray();
            }
        }

        public bool IsEnabled
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }


        protected virtual void RefreshAllCommands()
        {
            // The command is enabled when the step is active or when nothing is measuring or
            // connecting; for example, an inactive step is disabled while a measurement runs.
            IsEnabled = IsActive || !IsMeasuringOrConnecting;
            // Re-evaluates each level command's can-execute, which is false while measuring or
            // connecting and always false for mandatory levels.
            InputLevels.ForEach(inputLevel => inputLevel.Refresh());
            // IsMeasuringOrConnecting is computed from VerifitSupport, so its change notification
            // is raised here by hand.
            RaisePropertyChanged(nameof(IsMeasuringOrConnecting));
        }

        protected override void SubscribeToEvents()
        {
            // Only active steps listen. UnsubscribeFromEvents runs unconditionally, and removing a
            // handler that was never added to a C# event has no effect.
            if (IsActive)
            {
                base.SubscribeToEvents();
                SubscribeToEvent<DeviceUncalibratedEvent>(OnDeviceUncalibrated);
                SubscribeToEvent<DeviceConnectedEvent>(OnDeviceConnected);
                SubscribeToEvent<VerifitDeviceInfoChangedEvent>(OnVerifitDeviceInfoChanged);
                SubscribeToEvent<MuteStatusChangedEvent>(OnMuteStatusChanged);
                verifitConfigurationFlow.Value.ConfigurationFlowCompleted += OnConfigurationFlowCompleted;
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<DeviceUncalibratedEvent>(OnDeviceUncalibrated);
            UnsubscribeFromEvent<DeviceConnectedEvent>(OnDeviceConnected);
            UnsubscribeFromEvent<VerifitDeviceInfoChangedEvent>(OnVerifitDeviceInfoChanged);
            UnsubscribeFromEvent<MuteStatusChangedEvent>(OnMuteStatusChanged);
            verifitConfigurationFlow.Value.ConfigurationFlowCompleted -= OnConfigurationFlowCompleted;
        }

        private void OnDeviceUncalibrated(DeviceUncalibratedEvent e)
        {
            string sessionId = FittingSupport.Value.SessionId;
            // Events for other fitting sessions are ignored.
            if (e.FittingSessionId == sessionId)
            {
                ShowDialogUncalibrationMessageIfNeeded(sessionId, e.DeviceUncalibratedInfo);
            }
        }

        private void ShowDialogUncalibrationMessageIfNeeded(string sessionId,
            DeviceUncalibratedInfo deviceUncalibratedInfo)
        {
            // No dialog while a stop is pending or while either ear is muted.
            if (StopPending || isHiMuted.Any(a => a))
                return;

            BusinessLogic.MeasurementMethod measurementMethod = deviceUncalibratedInfo.MeasurementMethod;
            Func<string> header = GetDeviceUncalibratedDialogHeader(measurementMethod);
            Func<string> content = GetDeviceUncalibratedDialogContent(measurementMethod,
                deviceUncalibratedInfo.UncalibratedSides);
            // The signal command runs with true before the dialog is shown and with false after
            // the show call returns, bracketing the dialog.
            GetCommand("SignalVerifitDeviceUncalibrated").Execute(true);
            // With GenieViewsSpike, the builder-based modal is used; otherwise the
            // dictionary-based confirmation is used. Both offer Retry, which asks ClfsManager to
            // retry for the session, and Ok, which ends the measurement session and then runs the
            // measurement-stopped handling.
            if (IsFeatureEnabled(FeatureName.GenieViewsSpike))
            {
                confirmationService.Value.Builder()
                    .WithTitleAndContent(header, content)
                    .WithSeverity(Severity.Warning)
                    .WithCommands(new IUICommand[]
                    {
                        new UICommand(() => { ClfsManager.Value.Retry(sessionId); })
                        {
                            Id = "Retry", LabelKey = "String.Common.Command.Retry.Label", IsPreferred = true
                        },
                        new UICommand(() =>
                        {
                            EndMeasurementSession(true);
                            OnMeasurementStopped();
                        })
                        {
                            Id = "Ok", LabelKey = "String.Common.Command.Ok.Label"
                        }
                    }).ShowModal();
            }
            else
            {
                confirmationService.Value.RequestConfirmation(new Dictionary<string, Action>
                {
                    ["Retry"] = () => { ClfsManager.Value.Retry(sessionId); },
                    ["Ok"] = () =>
                    {
                        EndMeasurementSession(true);
                        OnMeasurementStopped();
                    }
                }, header, content, Severity.Warning, true);
            }

            GetCommand("SignalVerifitDeviceUncalibrated").Execute(false);
        }

        private Func<string> GetDeviceUncalibratedDialogContent(BusinessLogic.MeasurementMethod method,
            StrictSide[] uncalibratedSides)
        {
            // Exactly one uncalibrated side gives a side-specific text; any other count, including
            // zero or two, uses the Both text. For example, method M with [Left] loads the key
            // ...Content.M.Format(Side) and fills it with the localized Left side name.
            if (uncalibratedSides.Length == 1)
            {
                string sideName = $"String.Common.SideName.{uncalibratedSides[0]}".GetString();
                string resultFormat =
                    $"String.Verifit.DeviceUncalibrated.Content.{method}.Format(Side)".GetString();
                // IFormatProvider invariant pitfalls can be ignored since the Format value can only be "Both" or a side name.
                string result = string.Format(CultureInfo.InvariantCulture, resultFormat, sideName);
                // This text is resolved now and the delegate returns the captured string, whereas
                // the header and the Both content are looked up each time their delegates run.
                return () => result;
            }

            return () => $"String.Verifit.DeviceUncalibrated.Content.{method}.Both".GetString();
        }

        private Func<string> GetDeviceUncalibratedDialogHeader(BusinessLogic.MeasurementMethod method)
        {
            return () => $"String.Verifit.DeviceUncalibrated.Header.{method}".GetString();
        }

        private void OnDeviceConnected(DeviceConnectedEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                HandleButtons();
            }
        }

        private void OnVerifitDeviceInfoChanged(VerifitDeviceInfoChangedEvent obj)
        {
            RefreshAllCommands();
        }

        private void OnMuteStatusChanged(MuteStatusChangedEvent e)
        {
            // Only the event's side is updated.
            isHiMuted.Assign(e.Side, e.Muted);
        }

        private void OnConfigurationFlowCompleted(object sender, EventArgs e)
        {
            // Clearing the flag makes the next update discard the old level commands and rebuild
            // them from the new configuration.
            levelsCreated = false;
            UpdateMeasurementLevels();
        }

        protected override void OnEqualizationStarted()
        {
            base.OnEqualizationStarted();
            MeasurementCanBeStopped = ClfsManager.Value.CanStopMeasurement(FittingSupport.Value.SessionId);
            RefreshAllCommands();
        }

        protected override void OnEqualizationFinished()
        {
            base.OnEqualizationFinished();
            MeasurementCanBeStopped = ClfsManager.Value.CanStopMeasurement(FittingSupport.Value.SessionId);
            RefreshAllCommands();
        }

        public bool IsMeasuringOrConnecting => this.VerifitSupport.Value.IsMeasuringOrConnecting;

        public void Refresh()
        {
            // While measuring or connecting, only command states are refreshed; otherwise the
            // subclass decides the buttons.
            if (IsMeasuringOrConnecting)
            {
                RefreshAllCommands();
            }
            else
            {
                HandleButtons();
            }
        }

        /// <summary>
        /// An iterator, so nothing is queried until it is enumerated, and each enumeration queries
        /// again. It yields the connected sides on which ClfsManager allows starting this
        /// MeasurementType, and yields nothing in simulation mode.
        /// </summary>
        protected IEnumerable<StrictSide> GetAvailableMeasurementSides()
        {
            if (this.VerifitSupport.Value.IsInSimulationMode())
            {
                yield break;
            }

            var sessionId = FittingSupport.Value.SessionId;
            var connectInfo = ConnectionManager.Value.GetConnectInfo(sessionId);
            var connectedSides = ConnectInfoHelper.GetConnectedSides(connectInfo, SelectionSupport.Value);

            foreach (var side in connectedSides)
            {
                if (ClfsManager.Value.CanStartMeasurement(sessionId, side, MeasurementType))
                {
                    yield return side;
                }
            }
        }


        protected void UpdateMeasurementLevels()
        {
            var levels = stateManager.Value.State.GetInputLevels(MeasurementType).ToList();
            // The simulation levels are used only when the state has no levels for this type and
            // the commands have not been built yet. Once the commands exist, an empty state list
            // stays empty, no mandatory levels are added, and SelectedLevels ends up empty.
            if (levels.Count == 0 && !levelsCreated)
            {
                levels = ClfsManager.Value.GetSimulationLevels(ActiveFittingSessionId, MeasurementType).ToList();
            }

            if (!levelsCreated)
            {
                // Each new command toggles its level through SelectLevel. It can execute only when
                // idle and the level is not mandatory, and it starts checked when the level is
                // mandatory.
                InputLevels.Clear();
                levels.ForEach(level =>
                {
                    InputLevels.Add(new UICommand(() => { SelectLevel(MeasurementType, level); }, () => !IsMeasuringOrConnecting && !level.IsMandatory)
                    {
                        // For a level with key L and measurement type T, the Id is VerifitT.L and
                        // the label key is String.Verifit.L.Label.
                        Id = LevelCommandId(MeasurementType, level), 
                        LabelKey = FormattableString.Invariant($"String.Verifit.{level.Key}.Label"), 
                        IsChecked = level.IsMandatory
                    });
                });
                levelsCreated = true;
            }

            var selectedInputLevels = stateManager.Value.State.SelectedInputLevels.ToList();
            // Every mandatory level of this type is added to the state's selection if it is
            // missing; Contains prevents duplicates.
            foreach (var level in levels.Where(c => c.IsMandatory))
            {
                if (!selectedInputLevels.Contains(level))
                {
                    selectedInputLevels.Add(level);
                }
            }

            stateManager.Value.SetInputLevels(selectedInputLevels);

            // Check marks are then reset from the state's selection, overriding the IsChecked set
            // at creation.
            SynchronizeLevels(MeasurementType);

            // SelectedLevels is rebuilt from the checked commands by comparing the last
            // dot-separated segment of each Id with level.Key; for example, VerifitT.L matches key
            // L. Only levels in this call's list can be added.
            SelectedLevels.Clear();
            foreach (var command in InputLevels)
            {
                if (command.IsChecked)
                {
                    foreach (var level in levels)
                    {
                        if (command.Id.Split('.').Last() == level.Key)
                        {
                            SelectedLevels.Add(level);
                        }
                    }
                }
            }
        }

        private void SynchronizeLevels(MeasurementType measurementType)
        {
            Level[] selectedLevels = stateManager.Value.State.SelectedInputLevels.ToArray();
            foreach (UICommand cmd in InputLevels)
            {
                // A command is checked exactly when some selected level produces the same id.
                // Selected levels that have no command do not affect any check mark.
                cmd.IsChecked = selectedLevels.Any(x => LevelCommandId(measurementType, x) == cmd.Id);
            }
        }
        

        /// <summary>
        /// Reads the command's current IsChecked, adds or removes the level in both SelectedLevels
        /// and a copy of the state's selection, and stores the copy. PersistCheckedState then
        /// re-applies every selected level's check state.
        /// </summary>
        private void SelectLevel(MeasurementType type, Level level)
        {
            string id = LevelCommandId(type, level);
            UICommand command = InputLevels.FirstOrDefault(c => c.Id == id);
            // An unknown id changes nothing.
            if (command == null)
            {
                return;
            }

            bool isChecked = command.IsChecked;

            List<Level> selectedInputLevels = stateManager.Value.State.SelectedInputLevels.ToList();

            AddOrRemoveLevel(SelectedLevels, level, isChecked);
            AddOrRemoveLevel(selectedInputLevels, level, isChecked);

            stateManager.Value.SetInputLevels(selectedInputLevels);
            PersistCheckedState(type);
        }

        private void PersistCheckedState(MeasurementType type)
        {
            // A separate copy is edited while the state's selection is enumerated, so the sequence
            // being looped over is not changed. Levels without a matching command are left as they
            // are.
            var inputLevels = stateManager.Value.State.SelectedInputLevels.ToList();
            foreach (Level level in stateManager.Value.State.SelectedInputLevels)
            {
                string id = LevelCommandId(type, level);
                UICommand command = InputLevels.FirstOrDefault(c => c.Id == id);
                if (command != null)
                {
                    bool isChecked = command.IsChecked;
                    AddOrRemoveLevel(SelectedLevels, level, isChecked);
                    AddOrRemoveLevel(inputLevels, level, isChecked);
                }
            }

            stateManager.Value.SetInputLevels(inputLevels);
        }

        /// <summary>
        /// Makes the collection agree with isChecked: adds the level when checked and absent,
        /// removes it when unchecked and present, and otherwise changes nothing, so repeated calls
        /// create no duplicates.
        /// </summary>
        private static void AddOrRemoveLevel(ICollection<Level> levels, Level level, bool isChecked)
        {
            if (!levels.Contains(level) && isChecked)
            {
                levels.Add(level);
            }
            else if (levels.Contains(level) && !isChecked)
            {
                levels.Remove(level);
            }
        }

        private static string LevelCommandId(MeasurementType measurementType, Level level)
        {
            // Invariant formatting keeps ids independent of culture. Creation, SynchronizeLevels
            // and every lookup build ids here, so they all match.
            return FormattableString.Invariant($"Verifit{measurementType}.{level.Key}");
        }
    }
}
