/*
 * Drives the setup step of a Verifit measurement flow. It builds four selectable lists
 * (measurement methods, fitting rationales, signal types and RECD sources) from the CLFS manager
 * for the current fitting session, along with instruction panes and a measurement-mode image. Each
 * list item is a command that logs the change through usage logging and saves it to the
 * configuration flow. The flow then raises its Selected*Changed events, which this view model
 * handles by reselecting the item whose Id string matches the configurator's current value, so a
 * selection round-trips through the configurator. Lists are loaded on first activation, on a
 * completed configuration flow, and when a device-connected event arrives for this session; that
 * event also caches the per-method stimuli that the signal list depends on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit;
using Rationale = Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit.Rationale; // the device's rationale (Key, LocalizedName) the Verifit configuration takes; 200 also has a Rationale
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.UsageLogging;
using Galmeria.Phoenix.CommonUI.Support.Verifit;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.CommonUI;
using Galmeria.Phoenix.Configuration.FeatureToggles;
// using Galmeria.Phoenix.GenieViews.Messages;
using Galmeria.Phoenix.GenieViews.Verifit;

namespace Galmeria.Phoenix.GenieViews.VerifitSetup
{
    /// <summary>
    /// Exported with IsSingleton false, so state such as wasActivated and the cached stimuli
    /// belongs to one instance and is not shared between resolutions.
    /// </summary>
    [Export(typeof(VerifitSetupViewModel), IsSingleton = false)]
    public class VerifitSetupViewModel : VerifitStepViewModelBase, IRefreshable, ILoggable
    {
        /// <summary>
        /// Dependencies are held as Lazy and resolved on first Value access. The state manager is
        /// also passed to the base class; this copy is used for device info and input levels.
        /// </summary>
        private readonly Lazy<IClfsManager> clfsManager;
        private readonly Lazy<IVerifitStateManager> stateManager;
        private readonly Lazy<IVerifitConfigurationFlow> verifitConfigurator;
        private readonly Lazy<IVerifitUsageLogging> usageLogging;
        private readonly Lazy<ILogging<VerifitSetupViewModel>> logging;
        /// <summary>
        /// Set by the first OnActivate so the full UpdateAll load runs once. Later changes arrive
        /// through events, Refresh and OnConfigurationFlowCompleted.
        /// </summary>
        private bool wasActivated;
        /// <summary>
        /// Stimuli grouped by measurement method, fetched in OnDeviceConnected for the current
        /// session. It stays null until a matching device connects, and until then the signal list
        /// is built empty.
        /// </summary>
        private MeasurementStimuli[] measurementStimulis;

        /// <summary>
        /// Null when the optional logger was not injected, because that constructor parameter
        /// defaults to null and the null-conditional access passes the null through.
        /// </summary>
        public ILogging Logging => logging?.Value;
        /// <summary>
        /// Set by UpdateDisplayNoConnectionInsteadRationales: true only in simulation mode when no
        /// real rationale is selected.
        /// </summary>
        public bool DisplayNoConnectionInsteadRationales
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Set by UpdateDisplayNoConnectionInsteadSignals, using the same rule as the rationale
        /// flag but applied to the signal list.
        /// </summary>
        public bool DisplayNoConnectionInsteadSignals
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Localization key taken from the current mode; for example, mode OnEar gives
        /// String.Verifit.Setup.OnEar.
        /// </summary>
        public string InstructionsHeaderKey
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public HierarchicalUIData Instructions
        {
            get => GetBackingValue<HierarchicalUIData>();
            set => SetBackingValue(value);
        }

        public IUICommand HeaderCommand
        {
            get => GetBackingValue<IUICommand>();
            set => SetBackingValue(value);
        }

        public UIDataItem MeasurementModeImage
        {
            get => GetBackingValue<UIDataItem>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// The four lists are created once, and later loads only reset their Items, so references
        /// to these objects stay the same across reloads.
        /// </summary>
        public HierarchicalUIData MeasurementMethods { get; } = new HierarchicalUIData();
        public HierarchicalUIData FittingRationales { get; } = new HierarchicalUIData();
        public HierarchicalUIData SignalTypes { get; } = new HierarchicalUIData();
        public HierarchicalUIData RECDSources { get; } = new HierarchicalUIData();
        /// <summary>
        /// Placeholder item used under the VerifitSetupPageRedesign toggle when the rationale or
        /// signal list is empty. Its action does nothing, and the same instance goes into both
        /// lists, so the code detects it by reference comparison.
        /// </summary>
        public UICommand NoConnectionCommand { get; } = new UICommand(() => { }, () => true, () => true)
        {
            LabelKey = "String.Verifit.Setup.NoConnection",
            IsChecked = true,
            IsPreferred = false
        };

        /// <summary>
        /// Only stores the dependencies. Nothing is resolved or loaded here; loading waits for
        /// Initialize and OnActivate.
        /// </summary>
        [ImportingConstructor]
        public VerifitSetupViewModel(
            Lazy<IVerifitStateManager> stateManager,
            Lazy<IClfsManager> clfsManager,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<IVerifitConfigurationFlow> verifitConfigurator,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IVerifitUsageLogging> usageLogging,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<IVerifitSupport> verifitSupport,
            [Instance(IsOptional = true)] Lazy<ILogging<VerifitSetupViewModel>> logging = null)
            : base(stateManager, temporarySessionManager, viewModelSupport, selectionSupport, fittingSupport, verifitSupport)
        {
            this.clfsManager = clfsManager;
            this.stateManager = stateManager;
            this.verifitConfigurator = verifitConfigurator;
            this.usageLogging = usageLogging;
            this.logging = logging;
        }

        /// <summary>
        /// Builds the instructions before the first activation loads the lists, so the page has
        /// content early. The configurator cache is invalidated before UpdateInstructions reads
        /// CurrentMode.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            verifitConfigurator.Value.InvalidateCache();
            UpdateInstructions();
        }

        protected override void AddCommands()
        {
            // The action is a no-op; only the can-execute state, taken from the base class's
            // CanExecuteStepChange, changes.
            HeaderCommand = new UICommand(() => { }, CanExecuteStepChange)
            {
                LabelKey = "String.Verifit.Step1",
                GraphicKey = "Step1",
            };
        }

        protected override string FloatingGraphName { get; } = null;

        protected override void SubscribeToEvents()
        {
            // Handlers are added only while the view model is active. UnsubscribeFromEvents
            // removes them without checking IsActive.
            if (IsActive)
            {
                this.Log().Info("Subscribing to events");

                SubscribeToEvent<DeviceConnectedEvent>(OnDeviceConnected);
                SubscribeToEvent<AudiogramChangedEvent>(OnAudiogramChanged);
                SubscribeToEvent<VerifitDeviceInfoChangedEvent>(OnVerifitDeviceInfoChanged);
                // Each save made through a list command raises one of these configurator events,
                // and its handler reselects the matching item in the corresponding list.
                verifitConfigurator.Value.SelectedMeasurementModeChanged += OnSelectedModeChanged;
                verifitConfigurator.Value.SelectedRationaleChanged += OnSelectedRationaleChanged;
                verifitConfigurator.Value.SelectedStimulusChanged += OnSelectedStimulusChanged;
                verifitConfigurator.Value.SelectedRECDSourceChanged += OnSelectedRECDChanged;
                // A completed configuration flow triggers a full reload through UpdateAll.
                verifitConfigurator.Value.ConfigurationFlowCompleted += OnConfigurationFlowCompleted;

                base.SubscribeToEvents();
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            this.Log().Info("Unsubscribing from events");

            UnsubscribeFromEvent<DeviceConnectedEvent>(OnDeviceConnected);
            UnsubscribeFromEvent<AudiogramChangedEvent>(OnAudiogramChanged);
            UnsubscribeFromEvent<VerifitDeviceInfoChangedEvent>(OnVerifitDeviceInfoChanged);
            verifitConfigurator.Value.SelectedMeasurementModeChanged -= OnSelectedModeChanged;
            verifitConfigurator.Value.SelectedRationaleChanged -= OnSelectedRationaleChanged;
            verifitConfigurator.Value.SelectedStimulusChanged -= OnSelectedStimulusChanged;
            verifitConfigurator.Value.SelectedRECDSourceChanged -= OnSelectedRECDChanged;
            verifitConfigurator.Value.ConfigurationFlowCompleted -= OnConfigurationFlowCompleted;

            base.UnsubscribeFromEvents();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Only the first activation performs the full load, and the flag is set before
            // UpdateAll runs.
            if (!wasActivated)
            {
                wasActivated = true;
                UpdateAll();
            }
        }

        public override string HelpId => "Help.59A_REMAutoFit_with_VerifitLINK_1Setup";

        /// <summary>
        /// Recomputes only the enabled and no-connection flags, not the list contents, so it
        /// reflects a change in simulation mode or selection without querying the CLFS manager.
        /// </summary>
        public void Refresh()
        {
            UpdateFittingRationalesEnabledState();
            UpdateSignalTypesEnabledState();
            UpdateRECDSourcesEnabledState();
            UpdateDisplayNoConnectionInsteadRationales();
            UpdateDisplayNoConnectionInsteadSignals();
        }

        /// <summary>
        /// Rebuilds the method list for the current session. Each command logs and then saves its
        /// method through the configurator, which raises SelectedMeasurementModeChanged. The final
        /// UpdateSelectedMode call picks the item whose Id matches CurrentMode.
        /// </summary>
        private void UpdateMeasurementMethods()
        {
            var sessionId = FittingSupport.Value.SessionId;
            var measurementMethods = clfsManager.Value.GetMeasurementMethods(sessionId);

            var methods = new List<UICommand>();

            foreach (var measurementMethod in measurementMethods)
            {
                methods.Add(new UICommand(() =>
                    {
                        usageLogging.Value.LogVerifitSettingsChange(VerifitSetting.MeasurementMethod, measurementMethod.ToString());
                        SaveMeasurementMethod(measurementMethod);
                    })
                {
                    // The Id links the item to selection lookups: GetMeasurementMethodId(OnEar)
                    // gives Verifit.Setup.MeasurementMethod.OnEar, and UpdateSelectedMode searches
                    // for that same string.
                    Id = GetMeasurementMethodId(measurementMethod),
                    LabelKey = $"String.Verifit.Setup.MeasurementMethod.{measurementMethod}",
                });
            }

            MeasurementMethods.Items.Reset(methods);

            UpdateSelectedMode();
        }

        private static string GetMeasurementMethodId(MeasurementMethod measurementMethod)
        {
            return $"Verifit.Setup.MeasurementMethod.{measurementMethod}";
        }

        /// <summary>
        /// Follows the same pattern as the methods, but the label comes straight from LocalizedName
        /// rather than a localization key, and the Id is built from rationale.Key.
        /// </summary>
        private void UpdateFittingRationales()
        {
            var sessionId = FittingSupport.Value.SessionId;
            var fittingRationales =
                clfsManager.Value.GetRationales(sessionId)
                    .Select(rationale => new UICommand(() =>
                                {
                                    usageLogging.Value.LogVerifitSettingsChange(VerifitSetting.Rationale, rationale.Key);
                                    SaveFittingRationale(rationale);
                                })
                        {
                            Id = GetFittingRationaleId(rationale),
                            Label = rationale.LocalizedName
                        }).ToList();

            // Order matters here. Under the redesign toggle, reselection can insert the
            // placeholder into an empty list, and the enabled and no-connection flags computed
            // next depend on the list count and the selected item.
            FittingRationales.Items.Reset(fittingRationales);
            UpdateSelectedRationale();
            UpdateFittingRationalesEnabledState();
            UpdateDisplayNoConnectionInsteadRationales();
        }

        private void UpdateMeasurementSignalTypes()
        {
            this.Log().Info("Updating measurement signal types");

            // Starts empty, so before any device connects the signal list has no items. Under the
            // redesign toggle it then gets only the placeholder.
            var stimuli = Array.Empty<Stimulus>();
            if (measurementStimulis != null && measurementStimulis.Length > 0)
            {
                // Expects the cached stimuli to contain an entry for the configurator's
                // CurrentMode, because First throws InvalidOperationException when no entry
                // matches.
                var relevantMeasurementStimuli = measurementStimulis.First(x =>
                                                                    x.MeasurementMethod == verifitConfigurator.Value.CurrentMode);
                stimuli = relevantMeasurementStimuli.Stimulus;
            }

            var signalTypes =
                stimuli.Select(signal => new UICommand(() =>
                        {
                            usageLogging.Value.LogVerifitSettingsChange(VerifitSetting.SignalType, signal.Key);
                            SaveSignalType(signal);
                        })
                    {
                        Id = GetSignalTypeId(signal),
                        Label = signal.LocalizedName
                    }).ToList();

            // The list is reset before reselection and before the flags are computed, for the same
            // reasons as in UpdateFittingRationales.
            SignalTypes.Items.Reset(signalTypes);

            UpdateSelectedStimulus();
            UpdateSignalTypesEnabledState();
            UpdateDisplayNoConnectionInsteadSignals();
        }

        private void UpdateRECDSources()
        {
            this.Log().Info("Updating available RECD sources");

            var sessionId = FittingSupport.Value.SessionId;
            var recdSources = clfsManager.Value.GetRECDSources(sessionId);

            var recdSourceList = new List<UICommand>();

            foreach (var recdSource in recdSources)
            {
                // Each command captures its own source value for logging and saving.
                var singleSource = recdSource;
                var item =
                    new UICommand(() =>
                            {
                                usageLogging.Value.LogVerifitSettingsChange(VerifitSetting.Recd, singleSource.ToString());
                                SaveRECDSource(singleSource);
                            })
                        {
                            // The label key is derived from the Id: a source value S gives the Id
                            // Verifit.Setup.RECDSource.S and the label key
                            // String.Verifit.Setup.RECDSource.S.Label.
                            Id = GetRECDSourceId(singleSource),
                            LabelKey = GetRECDSourceLabelKey(singleSource)
                        };

                recdSourceList.Add(item);
            }

            RECDSources.Items.Reset(recdSourceList);

            UpdateSelectedRECD();
            UpdateRECDSourcesEnabledState();
        }

        private void UpdateFittingRationalesEnabledState()
        {
            FittingRationales.IsEnabled = CanChangeFittingRationale();
        }

        private void UpdateSignalTypesEnabledState()
        {
            SignalTypes.IsEnabled = CanChangeSignalType();
        }

        private void UpdateRECDSourcesEnabledState()
        {
            RECDSources.IsEnabled = CanChangeRECDSource();
        }

        /// <summary>
        /// In simulation mode, the flag is set when nothing is selected. Under the redesign toggle,
        /// a selected placeholder also counts as nothing selected, since the placeholder is
        /// selected whenever the list would otherwise be empty.
        /// </summary>
        private void UpdateDisplayNoConnectionInsteadRationales()
        {
            var isSimulationMode = VerifitSupport.Value.IsInSimulationMode();

            if (IsFeatureEnabled(FeatureName.VerifitSetupPageRedesign))
                DisplayNoConnectionInsteadRationales = isSimulationMode && (FittingRationales.SelectedItem == null || FittingRationales.SelectedItem == NoConnectionCommand);
            else
                DisplayNoConnectionInsteadRationales = isSimulationMode && FittingRationales.SelectedItem == null;
        }

        private void UpdateDisplayNoConnectionInsteadSignals()
        {
            var isSimulationMode = VerifitSupport.Value.IsInSimulationMode();

            if (IsFeatureEnabled(FeatureName.VerifitSetupPageRedesign))
                DisplayNoConnectionInsteadSignals = isSimulationMode && (SignalTypes.SelectedItem == null || SignalTypes.SelectedItem == NoConnectionCommand);
            else
                DisplayNoConnectionInsteadSignals = isSimulationMode && SignalTypes.SelectedItem == null;
        }

        /// <summary>
        /// Rationale Ids use the Key, so a rationale with Key K gets Verifit.Setup.Rationale.K, and
        /// UpdateSelectedRationale matches on the same string.
        /// </summary>
        private static string GetFittingRationaleId(Rationale rationale)
        {
            return $"Verifit.Setup.Rationale.{rationale.Key}";
        }

        /// <summary>
        /// A stimulus with Key K gets Verifit.Setup.SignalType.K, which UpdateSelectedStimulus
        /// matches.
        /// </summary>
        private static string GetSignalTypeId(Stimulus stimulus)
        {
            return $"Verifit.Setup.SignalType.{stimulus.Key}";
        }

        private static string GetRECDSourceId(RECDSource recdSource)
        {
            return $"Verifit.Setup.RECDSource.{recdSource}";
        }

        private static string GetRECDSourceLabelKey(RECDSource recdSource)
        {
            return $"String.{GetRECDSourceId(recdSource)}.Label";
        }

        private void SaveRECDSource(RECDSource singleSource)
        {
            verifitConfigurator.Value.SaveRECDSource(singleSource);
        }

        /// <summary>
        /// A list can be changed only when it has at least one item and the device is not in
        /// simulation mode. Under the redesign toggle, the placeholder counts as an item.
        /// </summary>
        private bool CanChangeFittingRationale()
        {
            return FittingRationales.Items.Count > 0 && !VerifitSupport.Value.IsInSimulationMode();
        }

        private bool CanChangeSignalType()
        {
            return SignalTypes.Items.Count > 0 && !VerifitSupport.Value.IsInSimulationMode();
        }

        private bool CanChangeRECDSource()
        {
            return RECDSources.Items.Count > 0 && !VerifitSupport.Value.IsInSimulationMode();
        }

        /// <summary>
        /// Connections for other sessions are ignored. The stimuli are fetched before the lists are
        /// rebuilt because UpdateMeasurementSignalTypes reads measurementStimulis and would
        /// otherwise use data from an earlier connection, or null.
        /// </summary>
        private void OnDeviceConnected(DeviceConnectedEvent e)
        {
            if (e.FittingSessionId == FittingSupport.Value.SessionId)
            {
                measurementStimulis = clfsManager.Value.GetMeasurementStimuli(e.FittingSessionId);

                UpdateInstructions();
                UpdateMeasurementMethods();
                UpdateFittingRationales();
                UpdateMeasurementSignalTypes();
                UpdateRECDSources();
            }
        }

        private void OnVerifitDeviceInfoChanged(VerifitDeviceInfoChangedEvent e)
        {
            // The image depends on the device info as well as the mode, so a device info change
            // refreshes only the image.
            UpdateMeasurementModeImage();
        }

        private void SaveSignalType(Stimulus signal)
        {
            verifitConfigurator.Value.SaveStimulus(signal);
        }

        private void SaveMeasurementMethod(MeasurementMethod measurementMethod)
        {
            verifitConfigurator.Value.SaveMeasurementMethod(measurementMethod);
        }

        private void SaveFittingRationale(Rationale rationale)
        {
            verifitConfigurator.Value.SaveRationale(rationale);
        }

        private void OnSelectedStimulusChanged(object sender, EventArgs e)
        {
            UpdateSelectedStimulus();
        }

        /// <summary>
        /// Under the redesign toggle, an empty list, or one holding only the placeholder, is reset
        /// to the placeholder alone and that item is selected, and the method returns without
        /// touching the state manager. Otherwise the input levels for the current mode and stimulus
        /// are stored, and the item whose Id matches the stimulus key is selected.
        /// </summary>
        private void UpdateSelectedStimulus()
        {
            if (IsFeatureEnabled(FeatureName.VerifitSetupPageRedesign))
            {
                if (SignalTypes.Items.Count == 0)
                {
                    SignalTypes.Items.Reset(new[] { NoConnectionCommand });
                    SignalTypes.SelectedItem = NoConnectionCommand;
                    return;
                }

                // A list that holds only the placeholder is reset to that same single item, so a
                // refresh keeps the placeholder selected.
                if (SignalTypes.Items.Count == 1 && SignalTypes.Items[0] == NoConnectionCommand)
                {
                    SignalTypes.Items.Reset(new[] { NoConnectionCommand });
                    SignalTypes.SelectedItem = NoConnectionCommand;
                    return;
                }
            }
            else
            {
                if (SignalTypes.Items.Count == 0) return;
            }

            var stimulus = verifitConfigurator.Value.CurrentStimulus;

            // Runs on every stimulus reselection, so the state manager's input levels follow the
            // current mode and stimulus even when no list item matches.
            SaveSessionValuesInStateManager(FittingSupport.Value.SessionId, verifitConfigurator.Value.CurrentMode, stimulus);

            if (stimulus != null)
            {
                // If no item has a matching Id, FirstOrDefault returns null and the selection is
                // cleared.
                SignalTypes.SelectedItem = SignalTypes.Items.FirstOrDefault(c => c.Id == GetSignalTypeId(stimulus));
            }
        }

        private void OnSelectedRationaleChanged(object sender, EventArgs e)
        {
            UpdateSelectedRationale();
        }

        /// <summary>
        /// Uses the same placeholder handling as UpdateSelectedStimulus but has no state-manager
        /// side effect. When CurrentRationale is null, the existing selection is left as it is.
        /// </summary>
        private void UpdateSelectedRationale()
        {
            if (IsFeatureEnabled(FeatureName.VerifitSetupPageRedesign))
            {
                if (FittingRationales.Items.Count == 0)
                {
                    FittingRationales.Items.Reset(new[] { NoConnectionCommand });
                    FittingRationales.SelectedItem = NoConnectionCommand;
                    return;
                }

                if (FittingRationales.Items.Count == 1 && FittingRationales.Items[0] == NoConnectionCommand)
                {
                    FittingRationales.Items.Reset(new[] { NoConnectionCommand });
                    FittingRationales.SelectedItem = NoConnectionCommand;
                    return;
                }
            }
            else
            {
                if (FittingRationales.Items.Count == 0) return;
            }

            var rationale = verifitConfigurator.Value.CurrentRationale;

            if (rationale != null)
            {
                FittingRationales.SelectedItem =
                    FittingRationales.Items.FirstOrDefault(c => c.Id == GetFittingRationaleId(rationale));
            }
        }

        /// <summary>
        /// A mode change alters which stimuli apply and which instructions and image are shown, so
        /// all three are rebuilt after reselection.
        /// </summary>
        private void OnSelectedModeChanged(object sender, EventArgs e)
        {
            UpdateSelectedMode();
            UpdateMeasurementSignalTypes();
            UpdateInstructions();
        }

        private void UpdateSelectedMode()
        {
            if (MeasurementMethods.Items.Count == 0) return;

            // Set the UI value to the current value in the domain layer
            var mode = verifitConfigurator.Value.CurrentMode;
            MeasurementMethods.SelectedItem = MeasurementMethods.Items.FirstOrDefault(c => c.Id == GetMeasurementMethodId(mode));

            // Save the mode to the domain layer since the session can happen to start with a mode that is not in sync with the domain layer
            SaveMeasurementMethod(mode);
        }

        private void OnSelectedRECDChanged(object sender, EventArgs e)
        {
            UpdateSelectedRECD();
        }

        /// <summary>
        /// Selects by Id. If the current source has no matching item, SelectedItem becomes null.
        /// </summary>
        private void UpdateSelectedRECD()
        {
            if (RECDSources.Items.Count == 0) return;

            var currentRECDSource = verifitConfigurator.Value.CurrentRECDSource;

            RECDSources.SelectedItem = RECDSources.Items.FirstOrDefault(c => c.Id == GetRECDSourceId(currentRECDSource));
        }

        private void OnConfigurationFlowCompleted(object sender, EventArgs e)
        {
            UpdateAll();
        }

        /// <summary>
        /// Full reload of all four lists and their selections, followed by the instructions and
        /// image. The method list comes first, and the signal list is filtered by the
        /// configurator's CurrentMode.
        /// </summary>
        private void UpdateAll()
        {
            UpdateMeasurementMethods();
            UpdateFittingRationales();
            UpdateMeasurementSignalTypes();
            UpdateRECDSources();
            UpdateSelectedMode();
            UpdateSelectedRationale();
            UpdateSelectedStimulus();
            UpdateSelectedRECD();
            UpdateInstructions();
        }

        private void UpdateInstructions()
        {
            // CurrentMode is passed on as a nullable MeasurementMethod, so the builders below also
            // accept null from other callers.
            MeasurementMethod mode = verifitConfigurator.Value.CurrentMode;
            UpdateInstructionsHeader(mode);
            UpdateInstructionsSteps(mode);
        }

        private void UpdateInstructionsHeader(MeasurementMethod? mode)
        {
            // A null mode falls back to OnEar, matching the step builder, which also treats null
            // as OnEar.
            var modeString = mode.HasValue ? mode.ToString() : "OnEar";
            InstructionsHeaderKey = $"String.Verifit.Setup.{modeString}";
        }

        private void UpdateInstructionsSteps(MeasurementMethod? mode)
        {
            // Under the redesign toggle, every pane key gets a suffix; for example, Pane1 becomes
            // String.Verifit.Setup.OnEar.Instructions.Pane1.NotNumbered.
            string keyPostFix = IsFeatureEnabled(FeatureName.VerifitSetupPageRedesign) ? ".NotNumbered" : string.Empty;

            // Null or OnEar gives the eight-pane on-ear set; any other method gives the five-pane
            // test-box set.
            if (mode == null || mode.Value == MeasurementMethod.OnEar)
            {
                Instructions = new HierarchicalUIData
                {
                    LabelKey = "String.Verifit.Setup.OnEar.Instructions.Header"
                };
                // The fifth pane is a Message at Level 1 whose action runs the command registered
                // as OpenVerifitAssistedProbeTubePlacementView.
                Instructions.Items.AddRange(new UIDataItem[]
                {
                    new UIDataItem { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane1" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane2" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane3" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane4" + keyPostFix},
                    new Message(() => ((ICommand)GetCommand("OpenVerifitAssistedProbeTubePlacementView")).Execute(null)) { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane5" + keyPostFix, Level=1 },
                    new UIDataItem { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane6" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane7" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.OnEar.Instructions.Pane8" + keyPostFix},
                });
            }
            else
            {
                Instructions = new HierarchicalUIData
                {
                    LabelKey = "String.Verifit.Setup.TestBox.Instructions.Header"
                };
                Instructions.Items.AddRange(new UIDataItem[]
                {
                    new UIDataItem { LabelKey = "String.Verifit.Setup.TestBox.Instructions.Pane1" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.TestBox.Instructions.Pane2" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.TestBox.Instructions.Pane3" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.TestBox.Instructions.Pane4" + keyPostFix},
                    new UIDataItem { LabelKey = "String.Verifit.Setup.TestBox.Instructions.Pane5" + keyPostFix},
                });
            }

            // The image depends on the mode, so it is rebuilt together with the steps.
            UpdateMeasurementModeImage();
        }

        private void UpdateMeasurementModeImage()
        {
            MeasurementMethod mode = verifitConfigurator.Value.CurrentMode;
            DeviceInfo deviceInfo = stateManager.Value.State.DeviceInfo;
            // The graphic key is derived from both the state manager's device info and the current
            // mode.
            MeasurementModeImage = new UIDataItem { GraphicKey = VerifitSupport.Value.MeasurementGraphicKey(deviceInfo, mode) };
        }

        /// <summary>
        /// Returns without storing anything when the mode or stimulus is missing. Otherwise it
        /// fetches two level sets from the CLFS manager; note that SetAvailableInputLevels receives
        /// the frequency spectrum levels first and the sound pressure levels second.
        /// </summary>
        private void SaveSessionValuesInStateManager(string sessionId, MeasurementMethod? method, Stimulus stimulus)
        {
            if (!method.HasValue || stimulus == null)
            {
                return;
            }

            var measurementMethod = method.Value;

            var soundPressureLevel = clfsManager.Value.GetLevels(sessionId, measurementMethod, stimulus, MeasurementType.SoundPressureLevel);
            var frequencySpectrumLevel = clfsManager.Value.GetLevels(sessionId, measurementMethod, stimulus, MeasurementType.FrequencySpectrumLevel);

            stateManager.Value.SetAvailableInputLevels(frequencySpectrumLevel, soundPressureLevel);
        }

        private void OnAudiogramChanged(AudiogramChangedEvent e)
        {
            // Acts only for this session and only while a device is connected. It invalidates the
            // configuration through the named InvalidateVerifitConfiguration command.
            if (e.FittingSessionId == FittingSupport.Value.SessionId && VerifitSupport.Value.IsConnected)
            {
                ((ICommand)GetCommand("InvalidateVerifitConfiguration")).Execute(null);
            }
        }
    }
}
