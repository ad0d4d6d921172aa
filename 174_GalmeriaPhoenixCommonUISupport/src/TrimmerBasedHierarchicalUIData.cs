/*
 * Presents one trimmer's possible values as selectable UICommand items and writes the chosen value
 * back through the trimmer manager. Initialize or a matching TrimmerChangedEvent loads the trimmer
 * and rebuilds the items; executing an item calls ModifyTrimmer. ModifyTrimmer computes a
 * ChangeData, which may also couple the value to the other side, records an undo action, and then
 * sends the new values. currentValue holds the last value requested and latestTrimmerValue the
 * last value loaded from the manager. While they differ, a new request is queued until the next
 * matching change event arrives. Prescribed trimmers only change how the items are marked;
 * ResetToPrescribedValue writes the stored prescribed value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using BaseUIData = Galmeria.Phoenix.CommonUI.HierarchicalUIData;

namespace Galmeria.Phoenix.CommonUI.Support
{
    public abstract class TrimmerBasedHierarchicalUIData : HierarchicalUIData, IInitializing
    {
        /// <summary>
        /// Result of GetTrimmerChangeData, consumed by ModifyTrimmer for the write and by
        /// CreateUndoAction for the undo label.
        /// </summary>
        protected class ChangeData
        {
            /// <summary>
            /// When true, ModifyTrimmer writes a second trimmer at OtherSidePath with
            /// NewValueOnOtherSide, and undo covers both sides.
            /// </summary>
            public bool CoupleWithOtherSide { get; set; }
            public string NewValue { get; set; }
            public string NewValueOnOtherSide { get; set; }
            /// <summary>
            /// Difference in positions within possibleValues between the current and new value,
            /// e.g. index 1 to index 3 gives +2; relative coupling applies it to the other side.
            /// </summary>
            public int RelativeChange { get; set; }
        }

        /// <summary>
        /// Keyed by trimmer value, not command id. It is overwritten per value on each rebuild but
        /// never cleared, so values dropped from the list keep their last entry.
        /// </summary>
        private readonly Dictionary<string, bool> canModify = new Dictionary<string, bool>();
        /// <summary>
        /// Command id to trimmer value, refilled on every InitializeCommands; prescribed-value
        /// updates look items up here by id.
        /// </summary>
        private readonly Dictionary<string, string> commandIdToTrimmerValueMapping = new Dictionary<string, string>();
        private readonly Lazy<ISideCouplingManager> sideCouplingManager;
        /// <summary>
        /// At most one pending modify: a newer request made while a write is outstanding replaces
        /// the older one.
        /// </summary>
        private Action queuedModifyTrimmerAction;

        // trimmer data
        private string[] possibleValues;
        private string prescribedValue;
        private string currentValue;
        private string itemTrimmerPath;
        /// <summary>
        /// Value last loaded from the manager; compared with currentValue to detect a write whose
        /// change event has not arrived yet.
        /// </summary>
        private string latestTrimmerValue;

        /// <summary>
        /// Base path queried in Initialize to find this item's trimmer.
        /// </summary>
        public abstract string Path { get; }
        protected abstract string UnitName { get; }
        /// <summary>
        /// Matched against incoming event paths; the prescribed lookup uses PrescribedTrimmerName
        /// instead.
        /// </summary>
        protected abstract string TrimmerName { get; }

        protected abstract string UndoRedoFormatKey { get; }
        protected abstract string GetValueLabelKey(string value);
        /// <summary>
        /// Used as command id, so each possible value must yield a distinct id or the mapping's Add
        /// throws on a duplicate.
        /// </summary>
        protected abstract string GetId(string value);

        /// <summary>
        /// Dependencies stay Lazy and are resolved only via .Value when first used. The item starts
        /// enabled, available and selectable until Initialize evaluates the trimmer.
        /// </summary>
        protected TrimmerBasedHierarchicalUIData(
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<ISideCouplingManager> sideCouplingManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<ISortingService> sortingService,
            StrictSide? side = null)
            : base(eventAggregator)
        {
            this.sideCouplingManager = sideCouplingManager;
            this.FittingSupport = fittingSupport;
            this.SelectionSupport = selectionSupport;
            this.IsEnabled = true;
            this.IsAvailable = true;
            this.CanChangeSelection = true;
            this.TrimmerManager = trimmerManager;
            this.UndoRedoManager = undoRedoManager;
            this.ProgramManager = programManager;
            this.SortingService = sortingService;
            this.Side = side;
        }

        /// <summary>
        /// Unpacks the support bundle into the full constructor, so both paths set the same state.
        /// </summary>
        protected TrimmerBasedHierarchicalUIData(
            ITrimmerBasedHierarchicalUIDataSupport trimmerBasedHierarchicalUIDataSupport,
            StrictSide? side = null)
            : this(
                trimmerBasedHierarchicalUIDataSupport.TrimmerManager,
                trimmerBasedHierarchicalUIDataSupport.UndoRedoManager,
                trimmerBasedHierarchicalUIDataSupport.ProgramManager,
                trimmerBasedHierarchicalUIDataSupport.SideCouplingManager,
                trimmerBasedHierarchicalUIDataSupport.EventAggregator,
                trimmerBasedHierarchicalUIDataSupport.FittingSupport,
                trimmerBasedHierarchicalUIDataSupport.SelectionSupport,
                trimmerBasedHierarchicalUIDataSupport.SortingService,
                side)
        {
        }

        /// <summary>
        /// Hides the base property but stores under the base property's name, so reads through
        /// either type see the same backing value.
        /// </summary>
        public new bool CanChangeSelection
        {
            get => this.GetBackingValue<bool>(nameof(BaseUIData.CanChangeSelection));
            set => this.SetBackingValue<bool>(value, nameof(BaseUIData.CanChangeSelection));
        }

        /// <summary>
        /// Paths found by the last Initialize that took the query branch; the other branch leaves
        /// the previous value in place.
        /// </summary>
        public IEnumerable<string> QueriedPaths { get; private set; }

        public virtual void Initialize()
        {
            Trimmer trimmer = null;
            // With no side, or an instrument present on that side, trimmers are queried; otherwise
            // the items are cleared and the trimmer stays null.
            if (this.Side == null || this.SelectionSupport.Value.HasInstrument(this.Side.Value))
            {
                string sessionId = this.FittingSupport.Value.SessionId;
                QueriedPaths = this.TrimmerManager.Value.QueryTrimmerPaths(sessionId, this.Path);
                // Adds the prescribed path's trimmers to the query when it differs from Path, so
                // both sets are fetched in one GetTrimmers call.
                if (this.Path != this.PrescribedPath)
                {
                    var queriedPaths = QueriedPaths.ToList();
                    queriedPaths.AddRange(this.TrimmerManager.Value.QueryTrimmerPaths(sessionId, this.PrescribedPath));
                    QueriedPaths = queriedPaths.ToArray();
                }
                // Empty query results skip GetTrimmers, leaving trimmers null and the item
                // unavailable and disabled.
                var trimmers = QueriedPaths.Any() ? this.TrimmerManager.Value.GetTrimmers(sessionId, QueriedPaths.ToArray()) : null;

                if (trimmers != null && trimmers.Length > 0)
                {
                    // Only the first returned trimmer drives the items; extra ones are just
                    // logged.
                    this.InitializeCommands(trimmers[0]);
                    trimmer = trimmers[0];

                    if (trimmers.Length > 1)
                    {
                        this.Logger<TrimmerBasedHierarchicalUIData>().Warn("Multiple trimmers has been returned. Expected single trimmer. Path = " + this.Path);
                    }
                }

                this.GraphicKey = this.CollectionGraphicKey;
            }
            else
            {
                this.InitializeCommands(null);
            }

            // A null trimmer gives false for both, so an absent instrument or missing trimmer
            // hides and disables the item.
            this.IsAvailable = this.IsTrimmerAvailable(trimmer);
            this.IsEnabled = this.IsTrimmerEnabled(trimmer);
        }

        public virtual void Reinitialize()
        {
            Initialize();
        }

        /// <summary>
        /// Changes the side first so Initialize queries and filters for the new side.
        /// </summary>
        public virtual void Reinitialize(StrictSide? side)
        {
            Side = side;
            Initialize();
        }

        public void SetPrescribedValue(Trimmer[] prescribedTrimmers)
        {
            // Picks the first prescribed trimmer whose name, unit and, when a side is set, side
            // match this item.
            var targetTrimmer = prescribedTrimmers.FirstOrDefault(pt =>
                TrimmerPath.GetPart(pt.Path, TrimmerPathKey.TrimmerName) == this.PrescribedTrimmerName &&
                TrimmerPath.GetPart(pt.Path, TrimmerPathKey.UnitName) == this.UnitName &&
                (!this.Side.HasValue || TrimmerPath.GetPart(pt.Path, TrimmerPathKey.Side) == this.Side.Value.ToString()));

            // With no match, the earlier prescribed value and id are kept, but the items below are
            // still refreshed with them.
            if (targetTrimmer != null)
            {
                this.prescribedValue = targetTrimmer.Value;
                this.PrescribedId = GetId(targetTrimmer.Value);
            }
            
            if (Items.Count > 0)
            {
                foreach (UICommand uiCommand in Items.OfType<UICommand>())
                {
                    // The indexer throws if a command id is not in the mapping, so items must come
                    // from InitializeCommands.
                    var trimmerValue = this.commandIdToTrimmerValueMapping[uiCommand.Id];
                    uiCommand.IsPreferred = uiCommand.Id == this.PrescribedId;
                    uiCommand.MarkerKey = this.GetMarkerKey(trimmerValue, this.prescribedValue);
                    uiCommand.GraphicKey = this.GetGraphicKey(trimmerValue);
                }
            }
        }

        public void ResetPrescribedValue()
        {
            this.prescribedValue = null;
            this.PrescribedId = null;

            // Clears markers and preference on every item; the graphic key becomes null rather
            // than GetGraphicKey's result.
            foreach (UICommand uiCommand in Items.OfType<UICommand>())
            {
                var trimmerValue = this.commandIdToTrimmerValueMapping[uiCommand.Id];
                uiCommand.IsPreferred = false;
                uiCommand.MarkerKey = this.GetMarkerKey(trimmerValue, null);
                uiCommand.GraphicKey = null;
            }
        }

        public void ResetToPrescribedValue(Trimmer[] prescribedTrimmers)
        {
            var targetTrimmer = prescribedTrimmers.FirstOrDefault(pt =>
                TrimmerPath.GetPart(pt.Path, TrimmerPathKey.TrimmerName) == this.PrescribedTrimmerName &&
                TrimmerPath.GetPart(pt.Path, TrimmerPathKey.UnitName) == this.UnitName &&
                (!this.Side.HasValue || TrimmerPath.GetPart(pt.Path, TrimmerPathKey.Side) == this.Side.Value.ToString()));

            // Writes only when a matching prescribed trimmer exists and SetPrescribedValue stored
            // a value earlier. It writes to the prescribed trimmer's path through ModifyTrimmer,
            // so the queueing, coupling and undo rules apply.
            if (targetTrimmer != null && this.prescribedValue != null)
            {
                this.ModifyTrimmer(targetTrimmer.Path, this.prescribedValue);
            }
        }

        public virtual void SubscribeToEvents()
        {
            // Change events are handled on the application thread; callers must pair this with
            // UnsubscribeFromEvents.
            this.SubscribeToEvent<TrimmerChangedEvent>(this.OnTrimmerChanged, EventThread.ApplicationThread);
        }

        public virtual void UnsubscribeFromEvents()
        {
            this.UnsubscribeFromEvent<TrimmerChangedEvent>(this.OnTrimmerChanged);
        }

        protected string[] PossibleValues { get => possibleValues;}
        protected string CurrentValue { get => currentValue; }
        protected Lazy<ITrimmerManager> TrimmerManager { get; }
        protected Lazy<IProgramManager> ProgramManager { get; }
        protected Lazy<IUndoRedoManager> UndoRedoManager { get; }
        protected Lazy<IFittingSupport> FittingSupport { get; }
        protected Lazy<ISelectionSupport> SelectionSupport { get; }
        protected Lazy<ISortingService> SortingService { get; }

        /// <summary>
        /// Chooses which program description is added to undo labels for trimmers that have a
        /// program slot.
        /// </summary>
        protected virtual bool IsProgramCoupledTrimmer { get; } = true;
        /// <summary>
        /// If a trimmer's only possible value equals this, the item counts as unavailable; null
        /// keeps single-value trimmers available unless that value is null.
        /// </summary>
        protected virtual string TrimmerOffValue => null;
        protected string PrescribedId { get; private set; }


        /// <summary>
        /// Names the trimmer that SetPrescribedValue and ResetToPrescribedValue look for among
        /// prescribed trimmers.
        /// </summary>
        protected virtual string PrescribedTrimmerName => this.TrimmerName;
        // Trimmers on this path below affects the prescribed trimmer's visual feedback.
        protected virtual string PrescribedPath => this.Path;
        /// <summary>
        /// Needs a side, an other-side path and a non-monaural selection before coupling is
        /// considered.
        /// </summary>
        protected virtual bool CanCoupleOtherSide => this.Side.HasValue && this.OtherSidePath != null && !this.SelectionSupport.Value.IsMonaural;
        protected virtual bool AreSidesAlwaysCoupled => false;
        protected virtual SideCouplingContext SideCouplingContext => SideCouplingContext.Global;
        protected virtual Coupling CouplingType => Coupling.Absolute;
        protected virtual string SortingContext => null;
        protected virtual string OtherSidePath => null;
        /// <summary>
        /// Default undo parameter is the label key of the new value on this side.
        /// </summary>
        protected virtual string[] GetUndoRedoParameterKeys(ChangeData data) => new string[] { this.GetValueLabelKey(data.NewValue) };
        protected virtual string UndoRedoLabelKey => null;
        /// <summary>
        /// Starts with the same value for both sides and returns early when coupling is not
        /// possible. Coupling applies when sides are always coupled or the coupling manager reports
        /// them coupled for this context.
        /// </summary>
        protected virtual ChangeData GetTrimmerChangeData(Coupling typeOfCoupling, string value)
        {
            var changeData = new ChangeData
            {
                NewValue = value,
                NewValueOnOtherSide = value,
            };

            // Computed even when not coupling; it is -1-based if a value is missing from
            // possibleValues, since IndexOf returns -1.
            int relativeStepChange = this.RelativeStepChange(this.currentValue, value);
            changeData.RelativeChange = relativeStepChange;
            
            if (!this.CanCoupleOtherSide)
            {
                return changeData;
            }
            if (!this.AreSidesAlwaysCoupled && !this.sideCouplingManager.Value.IsSideCoupled(this.SideCouplingContext))
            {
                return changeData;
            }

            // CanCoupleOtherSide rejects only null, so this also catches an empty path.
            if (string.IsNullOrEmpty(this.OtherSidePath))
            {
                return changeData;
            }

            var sessionId = this.FittingSupport.Value.SessionId;
            var otherSideTrimmerPaths = this.TrimmerManager.Value.QueryTrimmerPaths(sessionId, this.OtherSidePath);

            // A missing or read-only other-side trimmer leaves CoupleWithOtherSide false, so only
            // this side is written.
            Trimmer otherTrimmer = this.TrimmerManager.Value.GetTrimmers(sessionId, otherSideTrimmerPaths).FirstOrDefault();
            // Failsave for mismatching trimmers between sides.
            // for example dynamics linked from off to on. Values are not similar, so link them cannot be done in values.
            if (otherTrimmer != null && !otherTrimmer.IsReadOnly)
            {
                switch (typeOfCoupling)
                {
                    case Coupling.Absolute:
                        // Absolute: copy the same value, but only if it differs on the other side
                        // and is not disabled there.
                        changeData.CoupleWithOtherSide = otherTrimmer.Value != value && (otherTrimmer.DisabledValues == null || !otherTrimmer.DisabledValues.Contains(value));
                        break;
                    case Coupling.Relative:
                        // Relative: needs loaded possibleValues to map the step; the other side
                        // moves by the same number of steps from its own value.
                        if (this.possibleValues != null)
                        {
                            var otherSideValue = otherTrimmer.Value;
                            changeData.NewValueOnOtherSide = GetNewStepValue(otherSideValue, relativeStepChange, otherTrimmer.DisabledValues);
                            // If it is not the same as default value the couple with other side
                            if (otherSideValue != changeData.NewValueOnOtherSide)
                            {
                                changeData.CoupleWithOtherSide = true;
                            }
                        }

                        break;
                    default:
                        // Any coupling other than Absolute or Relative throws here, before any
                        // trimmer is written.
                        throw new NotImplementedException("This type of coupling is not yet implemented.");
                }
            }

            return changeData;
        }

        protected StrictSide? Side { get; private set; }

        protected virtual void ModifyTrimmer(string trimmerPath, string newValue)
        {
            // Re-selecting the current value does nothing, and no undo action is created.
            if (this.currentValue == newValue)
            {
                return;
            }

            // Example: values A, and B is sent, so currentValue is B while latestTrimmerValue is
            // still A. Picking C now queues B to C; the change event reloads both as B and then
            // runs the queue.
            if (this.currentValue != this.latestTrimmerValue)
            {
                this.queuedModifyTrimmerAction = () => this.ModifyTrimmer(trimmerPath, newValue);
                return;
            }
            ChangeData changeData = this.GetTrimmerChangeData(this.CouplingType, newValue);

            // Coupled changes cover both sides, a sided item covers its side, and otherwise all
            // available sides.
            StrictSide[] sidesAffectedByUndoRedo = GetSidesAffectedByUndoRedo(changeData.CoupleWithOtherSide);

            // Same validation as the one made in tinnitus.
            var trimmersToSet = new List<Trimmer>
            {
                new Trimmer
                {
                    Path = trimmerPath,
                    Value = changeData.NewValue
                }
            };

            if (changeData.CoupleWithOtherSide)
            {
                trimmersToSet.Add(
                    new Trimmer
                    {
                        Path = this.OtherSidePath,
                        Value = changeData.NewValueOnOtherSide
                    });
            }

            // The undo action is created before the manager receives the new values.
            CreateUndoAction(trimmerPath, changeData, sidesAffectedByUndoRedo);
            this.TrimmerManager.Value.ModifyTrimmer(this.FittingSupport.Value.SessionId, trimmersToSet.ToArray());

            // Set after the write request, not from the event, which makes it differ from
            // latestTrimmerValue until the event arrives.
            this.currentValue = changeData.NewValue;
        }

        protected virtual StrictSide[] GetSidesAffectedByUndoRedo(bool coupleWithOtherSide)
        {
            if (coupleWithOtherSide)
            {
                return StrictSides.Both.ToArray();
            }

            if (this.Side.HasValue)
            {
                return new StrictSide[] { this.Side.Value };
            }

            return this.SelectionSupport.Value.AvailableSides.ToArray();
        }

        protected virtual bool CanExecuteItem(string value)
        {
            // A value with no entry yields false, so unknown values cannot execute.
            this.canModify.TryGetValue(value, out var canExecute);
            return canExecute;
        }

        protected virtual void LoadValueDescriptions(Trimmer trimmer)
        { }

        protected virtual string GetValueDescriptionKey(string value)=> null;
        protected virtual object GetValueDescription(string value) => null;
        protected virtual string CollectionGraphicKey => null;
        protected virtual string GetGraphicKey(string value) => null;
        protected virtual string GetMarkerKey(string value, string prescribedTrimmerValue) => null;

        protected virtual void CreateUndoAction(string trimmerPath, ChangeData data, StrictSide[] sides)
        {
            string[] parameterKeys = this.GetUndoRedoParameterKeys(data);
            string undoRedoActionName = UndoRedoActionHelper.GetUndoRedoActionName(this.UndoRedoLabelKey, this.UndoRedoFormatKey, sides, parameterKeys);

            // Only paths with a program slot get a program description; IsProgramCoupledTrimmer
            // picks the helper that builds it.
            if (!string.IsNullOrEmpty(TrimmerPath.GetPart(trimmerPath, TrimmerPathKey.ProgramSlot)))
            {
                if (this.IsProgramCoupledTrimmer)
                {
                    undoRedoActionName = UndoRedoActionHelper.ExtendWithProgramsString(this.ProgramManager.Value, undoRedoActionName, this.FittingSupport.Value.SessionId);
                }
                else
                {
                    undoRedoActionName = UndoRedoActionHelper.ExtendWithProgramString(this.ProgramManager.Value, undoRedoActionName, this.FittingSupport.Value.SessionId);
                }
            }

            this.UndoRedoManager.Value.CreateUndoAction(this.FittingSupport.Value.SessionId, undoRedoActionName);
        }

        /// <summary>
        /// Hook applied to the trimmer's list before it is stored; the result drives both the items
        /// and the relative step arithmetic.
        /// </summary>
        protected virtual string[] GetPossibleValues(string[] possibleValues)
        {
            return possibleValues;
        }

        protected virtual void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            // Events for another fitting session are ignored.
            if (eventData.FittingSessionId != this.FittingSupport.Value.SessionId)
            {
                return;
            }

            var activeProgramSlot = this.ProgramManager.Value.GetActiveProgram(eventData.FittingSessionId).ToLocatorName();

            // Keeps event paths with this unit, trimmer name and side whose program slot is empty
            // or the active program's locator name.
            var trimmerPaths = eventData.TrimmerPath.Where(p =>
                TrimmerPath.GetPart(p, TrimmerPathKey.UnitName) == this.UnitName &&
                (string.IsNullOrEmpty(TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot)) || TrimmerPath.GetPart(p, TrimmerPathKey.ProgramSlot) == activeProgramSlot) &&
                TrimmerPath.GetPart(p, TrimmerPathKey.TrimmerName) == this.TrimmerName &&
                (!this.Side.HasValue || TrimmerPath.GetPart(p, TrimmerPathKey.Side) == this.Side.Value.ToString())).ToArray();
            if (trimmerPaths.Length > 0)
            {
                var trimmers = this.TrimmerManager.Value.GetTrimmers(eventData.FittingSessionId, trimmerPaths);
                // If GetTrimmers returns nothing, the null trimmer clears the items and disables
                // the item.
                var trimmer = trimmers.FirstOrDefault();
                this.InitializeCommands(trimmer);
                this.IsEnabled = this.IsTrimmerEnabled(trimmer);
                this.IsAvailable = this.IsTrimmerAvailable(trimmer);

                if (trimmers.Length > 1)
                {
                    this.Logger<TrimmerBasedHierarchicalUIData>().Warn("Multiple trimmers has been returned. Expected single trimmer.");
                }

                // Runs the pending request only after InitializeCommands has resynced currentValue
                // and latestTrimmerValue, then drops it.
                if (this.queuedModifyTrimmerAction != null)
                {
                    this.queuedModifyTrimmerAction();
                    this.queuedModifyTrimmerAction = null;
                }
            }
        }

        protected virtual bool IsTrimmerAvailable(Trimmer trimmer)
        {
            // Example: possible values [X] with TrimmerOffValue X gives false; [X, Y] gives true;
            // null or empty gives false.
            return trimmer?.PossibleValues != null &&
                trimmer.PossibleValues.Length > 0 &&
                (trimmer.PossibleValues.Length != 1 || trimmer.PossibleValues[0] != this.TrimmerOffValue);
        }

        protected virtual bool IsTrimmerEnabled(Trimmer trimmer)
        {
            return trimmer != null && !trimmer.IsReadOnly;
        }

        protected virtual void InitializeCommands(Trimmer trimmer)
        {
            // The mapping is always rebuilt from scratch, while canModify keeps older entries.
            this.commandIdToTrimmerValueMapping.Clear();
            List<UIDataItem> commandList = new List<UIDataItem>();

            if (trimmer != null)
            {
                // Loading a trimmer sets both values equal, which releases any waiting modify.
                this.currentValue = trimmer.Value;
                this.latestTrimmerValue = trimmer.Value;
                this.itemTrimmerPath = trimmer.Path;
                this.possibleValues = this.GetPossibleValues(trimmer.PossibleValues);

                this.LoadValueDescriptions(trimmer);

                foreach (string value in this.possibleValues)
                {
                    this.canModify[value] = CanModifyTrimmer(trimmer.IsReadOnly, trimmer.DisabledValues, value);
                    var item = this.CreateItem(value);
                    commandList.Add(item);
                    this.commandIdToTrimmerValueMapping.Add(item.Id, value);
                }

                var sortedCommands = commandList.AsEnumerable();
                // Without a sorting context, items keep the trimmer's possible-value order.
                if (this.SortingContext != null)
                {
                    sortedCommands = this.SortingService.Value.Sort(this.SortingContext, commandList, c => c.Id, c => c.Label, false).ToList();
                }

                // Currently we don't have a reliable way to know if a trimmer is dependent on others, e.g., dependent on 
                // that a program is selected (like with directionality) or that initialization has been done (like with some instruments, in which input mix editing
                // is not usable). Therefore, if possible values has changed, update the items.
                if (!(this.Items.SequenceEqual(sortedCommands)))
                {
                    // Items are replaced only when the new sequence differs, which keeps the list
                    // in place when nothing changed.
                    this.Items.Reset(sortedCommands);
                }
                // Selection follows the trimmer's reported value; no item with that id leaves
                // nothing selected.
                this.SelectedItem = this.Items.FirstOrDefault(c => c.Id == this.GetId(trimmer.Value));
            }
            else
            {
                this.Items.Clear();
                this.SelectedItem = null;
            }
        }

        protected virtual UICommand CreateItem(string value)
        {
            string id = this.GetId(value);
            // Both delegates read fields at call time, so an item writes to the path of the latest
            // loaded trimmer and uses the current canModify entry.
            var item = new UICommand(() => this.ModifyTrimmer(this.itemTrimmerPath, value), () => this.CanExecuteItem(value))
            {
                Id = id,
                LabelKey = this.GetValueLabelKey(value),
                DescriptionKey = this.GetValueDescriptionKey(value),
                Description = this.GetValueDescription(value),
                GraphicKey = this.GetGraphicKey(value),
                MarkerKey = this.GetMarkerKey(value, this.prescribedValue),
                IsPreferred = (id == this.PrescribedId),
            };
            return item;
        }

        private static bool CanModifyTrimmer(bool isReadOnly, string[] disabledValues, string value)
        {
            // A read-only trimmer blocks every value; otherwise only values in the disabled list
            // are blocked, and a null list blocks none.
            return (!isReadOnly && (disabledValues == null || !disabledValues.Contains(value)));
        }

        // Assumes relative change not bigger than remaining possible options.
        private int RelativeStepChange(string current, string newValue)
        {
            // Uses this side's possibleValues for both positions.
            var currentPos = Array.IndexOf(possibleValues, current);
            var newValuePos = Array.IndexOf(possibleValues, newValue);
            return newValuePos - currentPos;
        }

        // Limited to not go beyond the allowed minimum and maximum values defined in possibleValues.
        // If resulting value is one of disabledValues, it takes next neighbour with same relative change.
        // If none of the possible values can are to be modified, returns current value.
        private string GetNewStepValue(string value, int relativeChange, string[] disabledValues)
        {
            disabledValues ??= new string[0];
            var currentPos = Array.IndexOf(possibleValues, value);
            // Example: five values, current index 1, change +2 gives index 3; index 3 with +2
            // clamps to 4; index 4 with +2 stays at 4.
            int newPos = Math.Max(0, Math.Min(possibleValues.Length - 1, currentPos + relativeChange));
            var deltaRelativeChange = newPos - currentPos;
            // Steps back from the target toward the start, never reaching the start. For index 1
            // to 3 it tries 3, then 2, returning the first value not disabled; a zero delta skips
            // the loop.
            for (int i = 0; i < Math.Abs(deltaRelativeChange); i++)
            {
                int p = newPos - Math.Sign(relativeChange) * i;
                var candidateVal = possibleValues[p];
                if (!disabledValues.Contains(candidateVal))
                {
                    return candidateVal;
                }
            }
            // Returned when the step was clamped away entirely or every candidate is disabled, so
            // the other side keeps its value and is not coupled.
            return value;
        }
    }
}
