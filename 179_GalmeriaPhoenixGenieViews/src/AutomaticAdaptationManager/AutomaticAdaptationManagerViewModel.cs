/*
 * Presents and edits the left and right settings of an automatic adaptation feature held in
 * "AdaptationManager" trimmers: the mode, start step, end step, step duration, progress and
 * remaining days. Reads flow from the trimmer manager through the UpdateAll and UpdateSide
 * overloads, which route each trimmer by its path part to a per-side updater that fills the
 * matching AutomaticAdaptationManagerSide. UpdateSideState then derives enabled flags and progress
 * bars from that side data. User selections go through the Select methods, which may mirror the
 * change to the other side when side coupling is on, open a named undo action and write the
 * trimmers. Four state holders are shared by reads and writes: orderedSteps, disabledSteps,
 * isEnabledStates and the Current* values on each side.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.SessionManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using static Galmeria.Phoenix.CommonUI.Support.UndoRedoActionHelper;
using static Galmeria.Phoenix.CommonUI.Support.SideCouplingData;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.Configuration.FeatureToggles;

namespace Galmeria.Phoenix.GenieViews.AutomaticAdaptationManager
{
    /// <summary>
    /// A non-singleton view model. Each instance keeps its own step order, disabled steps and
    /// enabled flags, and these must stay in step with the two Sides objects it creates.
    /// </summary>
    [Export(typeof(AutomaticAdaptationManagerViewModel), IsSingleton = false)]
    public class AutomaticAdaptationManagerViewModel : PhoenixViewModelBase
    {
        /// <summary>
        /// The label key is this prefix plus the trimmer part, then ".Label" for a heading or "."
        /// plus a value for an option, e.g. "String.AutomaticAdaptationManager.StepDuration.Label".
        /// </summary>
        private const string LabelPrefix = "String.AutomaticAdaptationManager.";
        private const string UndoRedoPrefix = "String.UndoRedo.AutomaticAdaptationManager.";
        /// <summary>
        /// Filled with the raw step value, so step "3" gives
        /// "String.AdaptationManager.Step.3.Label". The key is the same for both sides and for
        /// start and end steps.
        /// </summary>
        private const string StepLabelFormat = "String.AdaptationManager.Step.{0}.Label";
        
        private readonly Lazy<ITrimmerManager> trimmerManager;
        private readonly Lazy<IUndoRedoManager> undoRedoManager;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IProgramManager> programManager;
        private readonly Factory sideCouplingDataFactory;
        /// <summary>
        /// Keyed by "StartStep" or "EndStep", this holds the trimmer's possible values in their
        /// given order. It is shared by both sides and is the only source for step positions,
        /// relative changes and the last-step test. It is set whenever a side's step list is first
        /// created, so in UpdateAll the right side's list, built after the left, overwrites the
        /// left's.
        /// </summary>
        private readonly Dictionary<string, List<string>> orderedSteps = new Dictionary<string, List<string>>();
        /// <summary>
        /// Disabled step values per side and trimmer name. They are refreshed on every start or end
        /// step update, and an absent DisabledValues is stored as an empty list.
        /// </summary>
        private readonly Sideable<Dictionary<string, List<string>>> disabledSteps = new Sideable<Dictionary<string, List<string>>> { Left = new Dictionary<string, List<string>>(), Right = new Dictionary<string, List<string>>() };
        /// <summary>
        /// Per side, whether each trimmer is writable (the negation of IsReadOnly). A name with no
        /// entry counts as enabled in IsEnabled.
        /// </summary>
        private readonly Sideable<Dictionary<string, bool>> isEnabledStates = new Sideable<Dictionary<string, bool>> { Left = new Dictionary<string, bool>(), Right = new Dictionary<string, bool>() };
        /// <summary>
        /// Trimmer parts read as single string values. Only these names are fetched through
        /// GetTrimmers.
        /// </summary>
        private readonly IEnumerable<string> simpleTrimmerNames = new[] { "Mode", "StartStep", "EndStep", "StepDuration" };
        /// <summary>
        /// Trimmer parts read as matrices. Only the [0][0] cell of each is used.
        /// </summary>
        private readonly IEnumerable<string> matrixTrimmerNames = new[] { "Progress", "RemainingDays" };

        /// <summary>
        /// Services are kept as Lazy and resolved on first use. The side objects are built here,
        /// but SideCoupling stays null until Initialize, so coupling-aware code must not run before
        /// it.
        /// </summary>
        [ImportingConstructor]
        public AutomaticAdaptationManagerViewModel(Lazy<ITrimmerManager> trimmerManager, Lazy<IUndoRedoManager> undoRedoManager, Lazy<ITinnitusSupport> tinnitusSupport, IViewModelSupport viewModelSupport, Lazy<ISelectionSupport> selectionSupport, Lazy<IProgramManager> programManager, Factory sideCouplingDataFactory)
            : base(viewModelSupport)
        {
            this.trimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.tinnitusSupport = tinnitusSupport;
            this.selectionSupport = selectionSupport;
            this.programManager = programManager;
            this.sideCouplingDataFactory = sideCouplingDataFactory;
            Sides = new ObservableSideable<AutomaticAdaptationManagerSide> { Left = new AutomaticAdaptationManagerSide(StrictSide.Left, viewModelSupport), Right = new AutomaticAdaptationManagerSide(StrictSide.Right, viewModelSupport) };
        }

        public ObservableSideable<AutomaticAdaptationManagerSide> Sides { get; }
        public SideCouplingData SideCoupling { get; private set; }
        public bool IsAvailable
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        /// <summary>
        /// Runs the base setup, wires side coupling, enables program linking and computes
        /// availability. With the legacy adaptation toggle on, it then forces program P1 active.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // The factory gets a delegate rather than a value, so binaural selection is read each
            // time the coupling data asks, not frozen at this point.
            SideCoupling = sideCouplingDataFactory(() => selectionSupport.Value.IsBinaural);
            SideCoupling.Initialize();
            programManager.Value.SetProgramLinking(ActiveFittingSessionId, true);
            UpdateIsAvailable();
            if (IsFeatureEnabled(FeatureName.UseLegacyAdaptationManager) &&
                programManager.Value.GetActiveProgram(ActiveFittingSessionId) != ProgramSlot.P1)
            {
                ((ICommand)GetCommand("SwitchToP1")).Execute(null);
            }
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            // Pairs with SideCoupling.Initialize in Initialize; calling it before Initialize would
            // find SideCoupling null.
            SideCoupling.Uninitialize();
        }

        protected override void AddCommands()
        {
            base.AddCommands();
            // The first full read of all AdaptationManager trimmers happens here, after base
            // commands exist. This creates the per-side step lists and the mode command that
            // UpdateSideState later dereferences.
            UpdateAll(ActiveFittingSessionId);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);
            // Requery events for other fitting sessions are ignored. A matching one triggers a
            // full re-read of every AdaptationManager trimmer.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                UpdateAll(eventData.FittingSessionId);
            }
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();
            SubscribeToEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            SubscribeToEvent<MicrophoneMutedStateChangedEvent>(OnMicrophoneMutedStateChanged);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();
            UnsubscribeFromEvent<TrimmerChangedEvent>(OnTrimmerChanged);
            UnsubscribeFromEvent<MicrophoneMutedStateChangedEvent>(OnMicrophoneMutedStateChanged);
        }

        public override string HelpId => "Help.19_Fitting_AutomaticAdaptationManager";

        /// <summary>
        /// Takes an incremental refresh. Only the changed paths that belong to AdaptationManager
        /// and name a known part are fetched again, split into simple and matrix reads.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                string[] simplePaths = e.TrimmerPath
                    .Where(path => path.GetPart(TrimmerPathKey.TrimmerName) == "AdaptationManager" &&
                                   simpleTrimmerNames.Contains(path.GetPart(TrimmerPathKey.Part)))
                    .ToArray();
                
                // The fetch is skipped when no relevant simple path changed, so an unrelated
                // trimmer change costs no trimmer manager call.
                if (simplePaths.Length > 0)
                {
                    Trimmer[] trimmers = trimmerManager.Value.GetTrimmers(e.FittingSessionId, simplePaths);
                    UpdateAll(trimmers);
                }

                string[] matrixPaths = e.TrimmerPath
                    .Where(path => path.GetPart(TrimmerPathKey.TrimmerName) == "AdaptationManager" &&
                                   matrixTrimmerNames.Contains(path.GetPart(TrimmerPathKey.Part)))
                    .ToArray();
                
                if (matrixPaths.Length > 0)
                {
                    MatrixTrimmer[] matrixTrimmers = trimmerManager.Value.GetMatrixTrimmers(e.FittingSessionId, matrixPaths);
                    UpdateAll(matrixTrimmers);
                }

                // Side states are recomputed even if nothing relevant changed, because enabled
                // flags and progress depend on values from both reads.
                UpdateSideState(StrictSide.Left);
                UpdateSideState(StrictSide.Right);
            }
        }

        /// <summary>
        /// Muting a microphone can change whether any active tinnitus program still has a live
        /// microphone, so availability is recomputed.
        /// </summary>
        private void OnMicrophoneMutedStateChanged(MicrophoneMutedStateChangedEvent e)
        {
            UpdateIsAvailable();
        }

        /// <summary>
        /// Full refresh. The query path has no side, and the results are split by part name into
        /// simple and matrix trimmers, read, applied to both sides and then turned into side
        /// states. Simple trimmers go first so the step lists exist before UpdateSideState uses
        /// them.
        /// </summary>
        private void UpdateAll(string sessionId)
        {
            string path = TrimmerPath.Create(SystemPart.FittingSoftware, null, "AdaptationManager");
            string[] paths = trimmerManager.Value.QueryTrimmerPaths(sessionId, path);
            string[] simpleTrimmerPaths = paths.Where(p => simpleTrimmerNames.Contains(p.GetPart(TrimmerPathKey.Part))).ToArray();
            string[] matrixTrimmerPaths = paths.Where(p => matrixTrimmerNames.Contains(p.GetPart(TrimmerPathKey.Part))).ToArray();
            Trimmer[] trimmers = trimmerManager.Value.GetTrimmers(sessionId, simpleTrimmerPaths);
            MatrixTrimmer[] matrixTrimmers = trimmerManager.Value.GetMatrixTrimmers(sessionId, matrixTrimmerPaths);

            UpdateAll(trimmers);
            UpdateAll(matrixTrimmers);
            UpdateSideState(StrictSide.Left);
            UpdateSideState(StrictSide.Right);
        }

        private void UpdateAll(Trimmer[] simpleTrimmers)
        {
            UpdateSide(simpleTrimmers, StrictSide.Left);
            UpdateSide(simpleTrimmers, StrictSide.Right);
        }

        /// <summary>
        /// Only runs for a side that has an instrument. A trimmer is applied only if its SystemPart
        /// path segment equals the side name and its trimmer name is AdaptationManager; unknown
        /// part names fall through the switch with no effect.
        /// </summary>
        private void UpdateSide(Trimmer[] trimmers, StrictSide side)
        {
            if (selectionSupport.Value.HasInstrument(side))
            {
                foreach (Trimmer trimmer in trimmers.Where(t => t.Path.GetPart(TrimmerPathKey.SystemPart) == side.ToString() && t.Path.GetPart(TrimmerPathKey.TrimmerName) == "AdaptationManager"))
                {
                    string name = trimmer.Path.GetPart(TrimmerPathKey.Part);
                    switch (name)
                    {
                        case "Mode":
                            UpdateMode(trimmer, name, side);
                            break;

                        case "StartStep":
                            UpdateStartStep(trimmer, name, side);
                            break;

                        case "EndStep":
                            UpdateEndStep(trimmer, name, side);
                            break;

                        case "StepDuration":
                            UpdateStepDuration(trimmer, name, side);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Creates the duration selector once per side and rebuilds its items on every call. The
        /// selected item is found by id, so a current value missing from PossibleValues leaves
        /// SelectedItem null while CurrentDuration still takes the raw value.
        /// </summary>
        private void UpdateStepDuration(Trimmer trimmer, string name, StrictSide side)
        {
            if (Sides[side].AvailableDurations == null)
            {
                HierarchicalUIData stepDuration = CreateHierarchicalCommand(name);
                Sides[side].AvailableDurations = stepDuration;
            }

            isEnabledStates.Value(side)[name] = !trimmer.IsReadOnly;
            // Each command captures its own value and side, so clicking "Long" on the left calls
            // SelectStepDuration("Long", Left). The command has no can-execute; enabling happens
            // at the selector level in UpdateSideState.
            IEnumerable<UICommand> commands = trimmer.PossibleValues.Select(c => new UICommand(() => SelectStepDuration(c, side))
            {
                Id = GetCommandId(name, c, side),
                LabelKey = LabelPrefix + name + "." + c
            });
            Sides[side].AvailableDurations.Items.Reset(commands);
            string currentId = GetCommandId(name, trimmer.Value, side);
            Sides[side].AvailableDurations.SelectedItem = Sides[side].AvailableDurations.Items.FirstOrDefault(c => c.Id == currentId);
            Sides[side].CurrentDuration = trimmer.Value;
        }

        /// <summary>
        /// Like UpdateStartStep, except that the item can-execute goes through CanSelectEndStep,
        /// which also blocks every end step once the start step is the last one.
        /// </summary>
        private void UpdateEndStep(Trimmer trimmer, string name, StrictSide side)
        {
            if (Sides[side].EndSteps == null)
            {
                ExtendedHierarchicalUIData endStepsData = CreateExtendedHierarchicalCommand(name);
                Sides[side].EndSteps = endStepsData;
                // orderedSteps is only set when the side's list is first created. PossibleValues
                // that change later are not picked up by step arithmetic.
                orderedSteps[name] = trimmer.PossibleValues.ToList();
            }

            isEnabledStates.Value(side)[name] = !trimmer.IsReadOnly;
            // Stored before the commands are built, because each command's can-execute reads this
            // dictionary on every query rather than a copy.
            disabledSteps.Value(side)[name] = trimmer.DisabledValues?.ToList() ?? new List<string>();

            IEnumerable<UICommand> commands = trimmer.PossibleValues.Select(c => new UICommand(() => SelectEndStep(side, c), () => CanSelectEndStep(side, c))
            {
                Id = GetCommandId(name, c, side),
                GraphicKey = GetGraphicId(name, c),
                LabelKey = string.Format(CultureInfo.InvariantCulture, StepLabelFormat, c)
            });
            Sides[side].EndSteps.Items.Reset(commands);
            string currentId = GetCommandId(name, trimmer.Value, side);
            Sides[side].EndSteps.SelectedItem = Sides[side].EndSteps.Items.FirstOrDefault(c => c.Id == currentId);
            Sides[side].CurrentEndStep = trimmer.Value;
        }

        /// <summary>
        /// Builds or rebuilds the start step list for one side and records the current start step
        /// that drives the last-step test and progress.
        /// </summary>
        private void UpdateStartStep(Trimmer trimmer, string name, StrictSide side)
        {
            if (Sides[side].StartSteps == null)
            {
                ExtendedHierarchicalUIData startStepsData = CreateExtendedHierarchicalCommand(name);
                Sides[side].StartSteps = startStepsData;
                orderedSteps[name] = trimmer.PossibleValues.ToList();
            }

            isEnabledStates.Value(side)[name] = !trimmer.IsReadOnly;
            disabledSteps.Value(side)[name] = trimmer.DisabledValues?.ToList() ?? new List<string>();

            // The can-execute looks the disabled list up lazily, so a later update to
            // disabledSteps changes what is clickable without rebuilding the commands. A value is
            // blocked only if it appears in that side's "StartStep" disabled list.
            IEnumerable<UICommand> commands = trimmer.PossibleValues.Select(c => new UICommand(() => SelectStartStep(side, c), () => !(disabledSteps.Value(side).TryGetValue(name, out List<string> disabled) && disabled != null && disabled.Contains(c)))
            {
                Id = GetCommandId(name, c, side),
                GraphicKey = GetGraphicId(name, c),
                LabelKey = string.Format(CultureInfo.InvariantCulture, StepLabelFormat, c)
            });
            Sides[side].StartSteps.Items.Reset(commands);
            string currentId = GetCommandId(name, trimmer.Value, side);
            Sides[side].StartSteps.SelectedItem = Sides[side].StartSteps.Items.FirstOrDefault(c => c.Id == currentId);
            Sides[side].CurrentStep = trimmer.Value;
        }

        /// <summary>
        /// Availability defaults to true when tinnitus is unsupported or any tinnitus program slot
        /// is deactivated. Otherwise it needs at least one active tinnitus slot whose microphone is
        /// not muted, so no active slots gives false.
        /// </summary>
        private void UpdateIsAvailable()
        {
            string sessionId = ActiveFittingSessionId;
            if (!tinnitusSupport.Value.IsTinnitusSupported(sessionId) ||
                tinnitusSupport.Value.GetDeactivatedTinnitusProgramSlots(sessionId).Any())
            {
                IsAvailable = true;
                return;
            }

            IsAvailable = tinnitusSupport.Value.GetActiveTinnitusProgramSlots(sessionId).Any(slot => !tinnitusSupport.Value.IsMicrophoneMuted(sessionId, slot));
        }

        private static HierarchicalUIData CreateHierarchicalCommand(string name)
        {
            return new HierarchicalUIData
            {
                LabelKey = LabelPrefix + name + ".Label"
            };
        }

        private static ExtendedHierarchicalUIData CreateExtendedHierarchicalCommand(string name)
        {
            return new ExtendedHierarchicalUIData
            {
                LabelKey = LabelPrefix + name + ".Label"
            };
        }

        /// <summary>
        /// The mode toggle command is created once per side and later only re-checked. Its
        /// can-execute needs the Mode trimmer to be writable and the start step not to be the last
        /// one.
        /// </summary>
        private void UpdateMode(Trimmer trimmer, string name, StrictSide side)
        {
            isEnabledStates.Value(side)[name] = !trimmer.IsReadOnly;
            if (Sides[side].SelectAdaptationModeCommand == null)
            {
                UICommand<bool> select =
                    new UICommand<bool>(c => SelectAdaptationMode(side, c),
                        c => IsEnabled(side, name) && CanModifyAdaptationMode(side))
                    {
                        Id = name
                    };

                Sides[side].SelectAdaptationModeCommand = select;
            }

            // The toggle is checked only for the exact value "Auto"; any other value, including
            // null, shows it unchecked.
            Sides[side].SelectAdaptationModeCommand.IsChecked = trimmer.Value == "Auto";
            Sides[side].CurrentMode = trimmer.Value;
        }

        /// <summary>
        /// Clears the progress overlay on both step lists. It expects both lists to exist for the
        /// side.
        /// </summary>
        private void RemoveProgress(StrictSide side)
        {
            Sides[side].StartSteps.AlternativeItems.Clear();
            Sides[side].EndSteps.AlternativeItems.Clear();
        }

        private void UpdateAll(MatrixTrimmer[] matrixTrimmers)
        {
            UpdateSide(matrixTrimmers, StrictSide.Left);
            UpdateSide(matrixTrimmers, StrictSide.Right);
        }

        /// <summary>
        /// Same side and trimmer-name filtering as the simple overload, applied to matrix trimmers.
        /// </summary>
        private void UpdateSide(MatrixTrimmer[] matrixTrimmers, StrictSide side)
        {
            if (selectionSupport.Value.HasInstrument(side))
            {
                foreach (MatrixTrimmer trimmer in matrixTrimmers.Where(t => t.Path.GetPart(TrimmerPathKey.SystemPart) == side.ToString() && t.Path.GetPart(TrimmerPathKey.TrimmerName) == "AdaptationManager"))
                {
                    string name = trimmer.Path.GetPart(TrimmerPathKey.Part);
                    switch (name)
                    {
                        case "RemainingDays":
                            UpdateRemainingDays(trimmer, side);
                            break;

                        case "Progress":
                            UpdateProgress(trimmer, side);
                            break;
                    }
                }
            }
        }

        private void UpdateProgress(MatrixTrimmer trimmer, StrictSide side)
        {
            // Progress is a double taken from the first matrix cell. UpdateSideState later spreads
            // it across step intervals.
            double progress = trimmer.Value[0][0];
            Sides[side].Progress = progress;
        }

        private void UpdateRemainingDays(MatrixTrimmer trimmer, StrictSide side)
        {
            // The cast truncates toward zero, so 2.9 gives 2 and -0.5 gives 0, which still counts
            // as not completed.
            var value = (int)trimmer.Value[0][0];

            // A negative count switches the label to a localized "completed" key. Otherwise the
            // number is shown as plain text in the current culture.
            if (value < 0)
            {
                Sides[side].RemainingDays.LabelKey = "String.AutomaticAdaptationManager.DaysRemaining.Completed";
            }
            else
            {
                Sides[side].RemainingDays.Label = value.ToString(CultureInfo.CurrentCulture);
            }
        }

        private static string GetCommandId(string trimmerName, string value, StrictSide side)
        {
            // Includes the side so left and right items differ, e.g. ("EndStep", "3", Left) gives
            // "EndStep.Left.3". Selection is matched by rebuilding this id from the trimmer value.
            return trimmerName + "." + side + "." + value;
        }

        private static string GetGraphicId(string trimmerName, string value)
        {
            // Has no side, so both sides share the same graphic, e.g. "StartStep.3".
            return trimmerName + "." + value;
        }

        /// <summary>
        /// Needs StartSteps, EndSteps, AvailableDurations and SelectAdaptationModeCommand to have
        /// been created for any side with an instrument. Duration and end step are editable only
        /// while the mode is "Auto", the start step is not last, and the matching trimmer is
        /// writable.
        /// </summary>
        private void UpdateSideState(StrictSide side)
        {
            if (selectionSupport.Value.HasInstrument(side))
            {
                Sides[side].IsAvailable = true;
                Sides[side].StartSteps.IsEnabled = IsEnabled(side, "StartStep");
                // The local named manual is true when CurrentMode is "Auto". The progress branch
                // below and the canModify flag both use it in that sense.
                bool manual = Sides[side].CurrentMode == "Auto";
                bool canModify = manual && CanModifyAdaptationMode(side);
                Sides[side].AvailableDurations.IsEnabled = canModify && IsEnabled(side, "StepDuration");
                Sides[side].EndSteps.IsEnabled = canModify && IsEnabled(side, "EndStep");

                // Progress is shown only while the mode is "Auto" and the start step is not the
                // last one. Otherwise both overlays are cleared.
                if (IsCurrentStepLast(side) || !manual)
                {
                    RemoveProgress(side);
                }
                else
                {
                    // These are 1-based positions in orderedSteps. A value not in the list gives
                    // 0, and a missing list gives -1.
                    int startValue = GetStepValue("StartStep", Sides[side].CurrentStep);
                    int endValue = GetStepValue("EndStep", Sides[side].CurrentEndStep);
                    UpdateProgress(Sides[side].StartSteps, Sides[side].Progress, startValue, endValue);
                    UpdateProgress(Sides[side].EndSteps, Sides[side].Progress, startValue, endValue);
                }

                // Refresh makes the toggle re-evaluate its can-execute, which depends on the start
                // step state just updated.
                Sides[side].SelectAdaptationModeCommand.Refresh();
            }
            else
            {
                Sides[side].IsAvailable = false;
            }
        }

        /// <summary>
        /// A trimmer with no recorded state counts as enabled, so commands work before the first
        /// read of that trimmer.
        /// </summary>
        private bool IsEnabled(StrictSide side, string trimmerName)
        {
            return !isEnabledStates.Value(side).ContainsKey(trimmerName) || isEnabledStates.Value(side)[trimmerName];
        }

        private int GetStepValue(string trimmerName, string stepTrimmerValue)
        {
            if (orderedSteps.TryGetValue(trimmerName, out List<string> values))
            {
                // The +1 makes positions 1-based to match the interval numbering in the static
                // UpdateProgress: the first step is 1, and an unknown value gives 0.
                return values.IndexOf(stepTrimmerValue)+1;
            }

            return -1;
        }

        /// <summary>
        /// Builds one interval item per gap between consecutive steps: n step items give n-1
        /// intervals [i, i+1], with i from 1 to n-1. Each interval's fill is the progress clamped
        /// into it. With progress 2.5, interval 1-2 gets 2 (full), 2-3 gets 2.5 (half) and 3-4 gets
        /// 3 (its minimum, so empty).
        /// </summary>
        private static void UpdateProgress(ExtendedHierarchicalUIData steps, double value, int startStep, int endStep)
        {
            if (steps == null)
            {
                return;
            }

            steps.AlternativeItems.Clear();

            for (int i = 1; i < steps.Items.Count; i++)
            {
                // Example: For the step completed look (value 1.0) between value 1-2 and the steps item value is also 1-2 then display progress item between 1-2 where the fill of the rectangle is item 2 's values maximum value (so rectangle will be fully filled)
                // Example: Step 2 not completed. For the step 2 look (value 1.0) between value 1-2 and the steps item value is 2-3. Maximum value of item 3 is 3 but we return 2 which means item 3's progress will not be filled at all.   
                double itemValue = Math.Max(Math.Min(i + 1, value), i);
                // HasValue marks intervals inside the start-to-end span. With start 2 and end 4,
                // only intervals 2-3 and 3-4 are marked.
                steps.AlternativeItems.Add(new ValueUIDataItem
                {
                    MinValue = i,
                    MaxValue = i + 1,
                    Value = itemValue,
                    HasValue = i >= startStep && i < endStep
                });
            }
        }

        /// <summary>
        /// Returns early when the duration is unchanged, so no undo action or write is made. When
        /// coupled, the other side follows only if its mode is "Auto" and its duration differs.
        /// Current values are set at once rather than waiting for the trimmer change event.
        /// </summary>
        private void SelectStepDuration(string duration, StrictSide masterSide)
        {
            if (Sides[masterSide].CurrentDuration == duration)
            {
                return;
            }

            string sessionId = ActiveFittingSessionId;
            List<StrictSide> affectedSides = new List<StrictSide> { masterSide };
            List<Trimmer> trimmers = CreateTrimmerCollection(masterSide, duration, "StepDuration");

            if (SideCoupling.IsSideCouplingOn)
            {
                StrictSide otherSide = masterSide.Flip();
                if (Sides[otherSide].CurrentMode == "Auto" && Sides[otherSide].CurrentDuration != duration)
                {
                    AddOtherTrimmer(otherSide, "StepDuration", duration, trimmers, affectedSides);
                    Sides[otherSide].CurrentDuration = duration;
                }
            }

            Sides[masterSide].CurrentDuration = duration;

            string undoRedoActionName = GetUndoRedoActionName(
                "String.UndoRedo.AutomaticAdaptationManager.StepDuration." + duration,
                affectedSides.ToArray());
            // The undo action is created before ModifyTrimmer, so the trimmer write comes after
            // its named action. The action name lists every affected side.
            undoRedoManager.Value.CreateUndoAction(sessionId, undoRedoActionName);
            trimmerManager.Value.ModifyTrimmer(sessionId, trimmers.ToArray());
        }

        private bool CanModifyAdaptationMode(StrictSide side)
        {
            return !IsCurrentStepLast(side);
        }

        /// <summary>
        /// Maps the toggle state to "Auto" or "Manual". With coupling on, the other side is changed
        /// only if its mode differs and its own toggle reports enabled, so a side at its last step
        /// or with a read-only mode is left alone.
        /// </summary>
        private void SelectAdaptationMode(StrictSide masterSide, bool isChecked)
        {
            List<StrictSide> affectedSides = new List<StrictSide> { masterSide };
            string mode = isChecked ? "Auto" : "Manual";
            string sessionId = ActiveFittingSessionId;
            List<Trimmer> trimmers = CreateTrimmerCollection(masterSide, mode, "Mode");

            if (SideCoupling.IsSideCouplingOn)
            {
                StrictSide otherSide = masterSide.Flip();
                if (Sides[otherSide].CurrentMode != mode && Sides[otherSide].SelectAdaptationModeCommand.IsEnabled)
                {
                    AddOtherTrimmer(otherSide, "Mode", mode, trimmers, affectedSides);
                    Sides[otherSide].CurrentMode = mode;
                }
            }

            Sides[masterSide].CurrentMode = mode;
            string undoRedoActionName = GetUndoRedoActionName(
                "String.UndoRedo.AutomaticAdaptationManager.Mode." + (isChecked ? "Activate" : "Deactivate"),
                affectedSides.ToArray());
            undoRedoManager.Value.CreateUndoAction(sessionId, undoRedoActionName);
            trimmerManager.Value.ModifyTrimmer(sessionId, trimmers.ToArray());
        }

        /// <summary>
        /// Blocks every end step once the start step is last. Otherwise it blocks only values in
        /// the side's EndStep disabled list, and a missing or empty list allows everything.
        /// </summary>
        private bool CanSelectEndStep(StrictSide side, string value)
        {
            if (IsCurrentStepLast(side))
            {
                return false;
            }

            if (disabledSteps.Value(side).TryGetValue("EndStep", out List<string> disabled) && disabled != null && disabled.Count>0)
            {
                return !disabled.Contains(value);
            }

            return true;
        }

        /// <summary>
        /// With coupling on, the other side moves by the same number of positions as the master.
        /// Example: the master moves from index 2 to 5 (+3) and the other side sits at 1. It tries
        /// index 4, and if that is not selectable, 3, then 2; at 0 the other side is left
        /// unchanged.
        /// </summary>
        private void SelectEndStep(StrictSide masterSide, string value)
        {
            if (Sides[masterSide].CurrentEndStep == value)
            {
                return;
            }

            List<StrictSide> affectedSides = new List<StrictSide> { masterSide };
            string sessionId = ActiveFittingSessionId;
            List<Trimmer> trimmers = CreateTrimmerCollection(masterSide, value, "EndStep");

            if (SideCoupling.IsSideCouplingOn)
            {
                StrictSide otherSide = masterSide.Flip();
                if (Sides[otherSide].SelectAdaptationModeCommand.IsEnabled)
                {
                    // Must be computed before the master's CurrentEndStep is overwritten, because
                    // it compares the old master value to the new one.
                    int relativeChange = RelativeStepChange("EndStep", Sides[masterSide].CurrentEndStep, value);
                    while (relativeChange != 0)
                    {
                        // GetNewStepValue clamps to the first or last step, so a large shift may
                        // reach the same value for several attempts before the loop stops.
                        string newValue = GetNewStepValue("EndStep", Sides[otherSide].CurrentEndStep, relativeChange);
                        if (CanSelectEndStep(otherSide, newValue))
                        {
                            if (Sides[otherSide].CurrentEndStep != newValue)
                            {
                                AddOtherTrimmer(otherSide, "EndStep", newValue, trimmers, affectedSides);
                                Sides[otherSide].CurrentEndStep = newValue;
                            }
                            break;
                        }

                        relativeChange += relativeChange > 0 ? -1 : 1;
                    }
                }
            }

            // stepIncreased still uses the master's previous value, which is why CurrentEndStep is
            // only updated after the write.
            bool stepIncreased = RelativeStepChange("EndStep", Sides[masterSide].CurrentEndStep, value) > 0;
            AddStepChangeUndoRedoAction(stepIncreased, "EndStep", affectedSides, sessionId);
            trimmerManager.Value.ModifyTrimmer(sessionId, trimmers.ToArray());
            Sides[masterSide].CurrentEndStep = value;
        }

        /// <summary>
        /// Mirrors a start step change onto the other side by the same relative shift, clamped to
        /// the list ends. Unlike end steps, it does not check the other side's disabled values or
        /// toggle state.
        /// </summary>
        private void SelectStartStep(StrictSide masterSide, string value)
        {
            if (Sides[masterSide].CurrentStep == value)
            {
                return;
            }

            List<StrictSide> affectedSides = new List<StrictSide> { masterSide };
            string sessionId = ActiveFittingSessionId;
            List<Trimmer> trimmers = CreateTrimmerCollection(masterSide, value, "StartStep");

            if (SideCoupling.IsSideCouplingOn)
            {
                StrictSide otherSide = masterSide.Flip();
                int relativeChange = RelativeStepChange("StartStep", Sides[masterSide].CurrentStep, value);
                string newValue = GetNewStepValue("StartStep", Sides[otherSide].CurrentStep, relativeChange);
                if (Sides[otherSide].CurrentStep != newValue)
                {
                    AddOtherTrimmer(otherSide, "StartStep", newValue, trimmers, affectedSides);
                    Sides[otherSide].CurrentStep = newValue;
                }
            }

            // Like the end step case, this compares against the master's old value, which is
            // replaced only after the trimmers are written.
            bool stepIncreased = RelativeStepChange("StartStep", Sides[masterSide].CurrentStep, value) > 0;
            AddStepChangeUndoRedoAction(stepIncreased, "StartStep", affectedSides, sessionId);
            trimmerManager.Value.ModifyTrimmer(sessionId, trimmers.ToArray());
            Sides[masterSide].CurrentStep = value;
        }

        private void AddStepChangeUndoRedoAction(bool stepIncreased, string trimmerName, List<StrictSide> affectedSides, string sessionId)
        {
            string undoRedoActionName = GetUndoRedoActionName(
                UndoRedoPrefix + trimmerName + "." + (stepIncreased ? "Increased" : "Decreased"),
                affectedSides.ToArray());
            undoRedoManager.Value.CreateUndoAction(sessionId, undoRedoActionName);
        }

        /// <summary>
        /// Adds a trimmer for the other side to the pending write and records that side. The undo
        /// action name then covers both sides.
        /// </summary>
        private static void AddOtherTrimmer(StrictSide otherSide, string trimmerName, string newValueOnOtherSide, List<Trimmer> affectedTrimmers, List<StrictSide> affectedSides)
        {
            string path = CreatePath(otherSide, trimmerName);

            Trimmer t = new Trimmer
            {
                Path = path,
                Value = newValueOnOtherSide
            };
            affectedTrimmers.Add(t);
            affectedSides.Add(otherSide);
        }

        /// <summary>
        /// Starts each write batch with the master side's trimmer first, so the list always holds
        /// at least one entry.
        /// </summary>
        private static List<Trimmer> CreateTrimmerCollection(StrictSide masterSide, string value, string trimmerName)
        {
            string path = CreatePath(masterSide, trimmerName);

            Trimmer trimmer = new Trimmer
            {
                Path = path,
                Value = value
            };

            var trimmers = new List<Trimmer> { trimmer };
            return trimmers;
        }

        private static string CreatePath(StrictSide side, string trimmerName)
        {
            return TrimmerPath.Create(SystemPart.FittingSoftware, side, "AdaptationManager",
                trimmerName);
        }

        /// <summary>
        /// Returns the difference in positions, e.g. from "2" to "5" in ["1".."6"] gives 3. It
        /// needs orderedSteps to hold trimmerName, and a value not in the list counts as index -1.
        /// </summary>
        private int RelativeStepChange(string trimmerName, string currentValue, string newValue)
        {
            int indexCurrentValue = orderedSteps[trimmerName].IndexOf(currentValue);
            return orderedSteps[trimmerName].IndexOf(newValue) - indexCurrentValue;
        }

        /// <summary>
        /// Shifts currentValue by relativeChange positions in the stored order, clamping to the
        /// last or first value when the result falls outside. A zero change returns currentValue
        /// even if it is not in the list.
        /// </summary>
        public string GetNewStepValue(string trimmerName, string currentValue, int relativeChange)
        {
            if (relativeChange == 0)
            {
                return currentValue;
            }

            int newIndex = orderedSteps[trimmerName].IndexOf(currentValue) + relativeChange;
            if (orderedSteps[trimmerName].Count <= newIndex)
            {
                return orderedSteps[trimmerName].Last();
            }

            if (newIndex < 0)
            {
                return orderedSteps[trimmerName].First();
            }

            return orderedSteps[trimmerName][newIndex];
        }

        /// <summary>
        /// The last start step drives several locks: it disables the mode toggle, end step
        /// selection and duration editing, and hides progress.
        /// </summary>
        private bool IsCurrentStepLast(StrictSide side)
        {
            return IsLastStep("StartStep", Sides[side].CurrentStep);
        }

        /// <summary>
        /// Compares with the last entry of the stored order. With no stored list, no step counts as
        /// last.
        /// </summary>
        private bool IsLastStep(string trimmerName, string value)
        {
            if (orderedSteps.TryGetValue(trimmerName, out List<string> values))
            {
                return values != null && values.LastOrDefault() == value;
            }

            return false;
        }
    }
}
