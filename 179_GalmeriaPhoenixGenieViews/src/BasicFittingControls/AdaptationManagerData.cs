/*
 * Builds a left and a right AdaptationManagerSideData for the current fitting session and fills
 * them from the trimmers under root RingL and first path part "AdaptationManager". Initialize
 * makes both sides through the factory. When adaptation management is available, it queries those
 * trimmer paths, splits them by name into simple and matrix trimmers, and hands each side its own
 * trimmers, the active program slot and ModifyTrimmer as the callback for step changes. Once
 * subscribed, TrimmerChangedEvent notifications for the same session and paths are merged into the
 * existing sides. ModifyTrimmer records an undo action and writes the new step; with side coupling
 * on, it also moves the other side's manual step by the same number of positions. The isAvailable
 * flag is shared state: when it is false, both sides are created unavailable without trimmers, and
 * availability updates and trimmer events are ignored.
 */
namespace Galmeria.Phoenix.GenieViews.BasicFittingControls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.BusinessLogic;
    using Galmeria.Phoenix.BusinessLogic.ProgramManager;
    using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
    using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.CommonUI.Support;
    using Galmeria.Phoenix.Composition;

    [Export(typeof(AdaptationManagerData), IsSingleton = false)]
    public class AdaptationManagerData : ObservableSideable<AdaptationManagerSideData>
    {
        /// <summary>
        /// Joined in AddStepChangeUndoRedoAction with the trimmer's second path part and a
        /// direction, giving for example
        /// "String.UndoRedo.AutomaticAdaptationManager.ManualStep.Increased".
        /// </summary>
        private const string UndoRedoPrefix = "String.UndoRedo.AutomaticAdaptationManager.";

        /// <summary>
        /// Second path part names read through GetTrimmers;
        /// AdaptationManagerTrimmers.ExtractTrimmers looks up the same names, so both lists must
        /// change together.
        /// </summary>
        private static readonly string[] simpleTrimmerNames = { "ManualStep", "Mode", "StartStep", "EndStep" };

        /// <summary>
        /// Second path part names read through GetMatrixTrimmers instead of GetTrimmers.
        /// </summary>
        private static readonly string[] matrixTrimmerNames = { "Progress" };

        private readonly Lazy<IEventAggregator> eventAggregator;

        private readonly Lazy<ITrimmerManager> trimmerManager;

        private readonly Lazy<IUndoRedoManager> undoRedoManager;

        private readonly Lazy<IProgramManager> programManager;

        private readonly Lazy<IFittingSupport> fittingSupport;

        private readonly AdaptationManagerSideData.Factory adaptationManagerSideDataFactory;

        /// <summary>
        /// Evaluated on each ModifyTrimmer call, so coupling follows its current state rather than
        /// its state at construction.
        /// </summary>
        private readonly Func<bool> isSideCouplingOn;

        /// <summary>
        /// Starts true, so the parameterless Initialize fills the sides unless Initialize(bool) has
        /// set it to false first.
        /// </summary>
        private bool isAvailable = true;

        [ImportingConstructor]
        public AdaptationManagerData(
            Func<bool> isSideCouplingOn,
            Lazy<ITrimmerManager> trimmerManager,
            Lazy<IUndoRedoManager> undoRedoManager,
            Lazy<IProgramManager> programManager,
            Lazy<IEventAggregator> eventAggregator,
            Lazy<IFittingSupport> fittingSupport,
            AdaptationManagerSideData.Factory adaptationManagerSideDataFactory)
        {
            this.trimmerManager = trimmerManager;
            this.undoRedoManager = undoRedoManager;
            this.programManager = programManager;
            this.isSideCouplingOn = isSideCouplingOn;
            this.eventAggregator = eventAggregator;
            this.fittingSupport = fittingSupport;
            this.adaptationManagerSideDataFactory = adaptationManagerSideDataFactory;
        }

        /// <summary>
        /// Callers supply only the coupling predicate; the other constructor arguments are
        /// imported.
        /// </summary>
        [ImportingFactory]
        public delegate AdaptationManagerData Factory(Func<bool> isSideCouplingOn);

        /// <summary>
        /// Each call replaces both sides with new instances. It is also used by
        /// OnInstrumentSettingsRequerySuggested to rebuild everything from the current trimmer
        /// values.
        /// </summary>
        public void Initialize()
        {
            var leftAdaptationManagerData = this.adaptationManagerSideDataFactory(StrictSide.Left);
            leftAdaptationManagerData.IsAvailable = this.isAvailable;

            var rightAdaptationManagerData = this.adaptationManagerSideDataFactory(StrictSide.Right);
            rightAdaptationManagerData.IsAvailable = this.isAvailable;

            // When unavailable, the sides are never initialized, so they hold no trimmers and no
            // modify callback.
            if (this.isAvailable)
            {
                var sessionId = this.fittingSupport.Value.SessionId;

                var adaptationManagerTrimmers = this.GetAdaptationManagerTrimmers(sessionId);

                // The slot decides each side's IsAvailable inside its Initialize.
                var activeProgramSlot = this.programManager.Value.GetActiveProgram(sessionId);

                leftAdaptationManagerData.Initialize(activeProgramSlot, adaptationManagerTrimmers.Left, this.ModifyTrimmer);
                rightAdaptationManagerData.Initialize(activeProgramSlot, adaptationManagerTrimmers.Right, this.ModifyTrimmer);
            }
            
            // Sides are stored only after initialization, so OnTrimmerChanged and ModifyTrimmer
            // never see a half-filled side object.
            this[StrictSide.Left] = leftAdaptationManagerData;
            this[StrictSide.Right] = rightAdaptationManagerData;
        }

        public void Initialize(bool useAdaptationManagement)
        {
            this.isAvailable = useAdaptationManagement;
            this.Initialize();
        }

        /// <summary>
        /// Reads this.Left and this.Right, so Initialize must have run before this is called.
        /// </summary>
        public void UpdateAvailability()
        {
            if (this.isAvailable)
            {
                var currentProgramSlot = this.programManager.Value.GetActiveProgram(this.fittingSupport.Value.SessionId);
                this.Left.UpdateAvailability(currentProgramSlot);
                this.Right.UpdateAvailability(currentProgramSlot);
            }
        }

        public void SubscribeToEvents()
        {
            // The handler runs on the publisher's thread, not the UI thread.
            this.eventAggregator.Value.Subscribe<TrimmerChangedEvent>(this.OnTrimmerChanged, EventThread.PublisherThread);
        }

        public void UnsubscribeFromEvents()
        {
            this.eventAggregator.Value.Unsubscribe<TrimmerChangedEvent>(this.OnTrimmerChanged);
        }

        public void OnInstrumentSettingsRequerySuggested()
        {
            this.Initialize();
        }

        /// <summary>
        /// Ignores events from other sessions and events that touch no adaptation manager trimmer.
        /// It re-reads only the changed paths, so each side receives a partial set in which
        /// unchanged trimmers are null.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (!this.isAvailable)
            {
                return;
            }

            var sessionId = e.FittingSessionId;
            if (sessionId != this.fittingSupport.Value.SessionId)
            {
                return;
            }

            // Both sides share root RingL; the side is told apart later by the RingId part in
            // ExtractTrimmers.
            var rootNameForSides = SystemPart.RingL.ToString();
            var adaptationManagerTrimmersSimple = e.TrimmerPath.Where(path => TrimmerPath.GetPart(path, TrimmerPathKey.Root) == rootNameForSides && TrimmerPath.GetPart(path, TrimmerPathKey.First) == "AdaptationManager" && simpleTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Second))).ToArray();
            var adaptationManagerTrimmersMatrix = e.TrimmerPath.Where(path => TrimmerPath.GetPart(path, TrimmerPathKey.Root) == rootNameForSides && TrimmerPath.GetPart(path, TrimmerPathKey.First) == "AdaptationManager" && matrixTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Second))).ToArray();
            // No matching path means no trimmer read and no side update.
            if (!adaptationManagerTrimmersSimple.Any() && !adaptationManagerTrimmersMatrix.Any())
            {
                return;
            }

            // - Update IsEnabled and current steps
            var available = this.GetAdaptationManagerTrimmers(sessionId, adaptationManagerTrimmersSimple, adaptationManagerTrimmersMatrix);
            // Skips a side whose slot is still empty, for example when an event arrives before
            // Initialize has stored the sides.
            foreach (var side in available.StrictSides().Where(side => this[side] != null))
            {
                this[side].UpdateTrimmers(available.Value(side));
            }
        }

        /// <summary>
        /// Callback invoked by the step commands of a side. Selecting the value the trimmer already
        /// holds does nothing, so no undo action is created for it.
        /// </summary>
        private void ModifyTrimmer(StrictSide side, Trimmer trimmer, string newValue)
        {
            if (trimmer.Value == newValue)
            {
                return;
            }

            var sessionId = this.fittingSupport.Value.SessionId;

            Collection<Trimmer> trimmers = new Collection<Trimmer>();
            List<StrictSide> affectedSides = new List<StrictSide> { side };
            // Positions in PossibleValues; IndexOf gives -1 for a value not in the list.
            var prevIndex = Array.IndexOf(trimmer.PossibleValues, trimmer.Value);
            var newIndex = Array.IndexOf(trimmer.PossibleValues, newValue);
            if (this.isSideCouplingOn())
            {
                var otherSide = side.Flip();
                var otherSideManualStepTrimmer = this[otherSide].ManualStepTrimmer;
                if (otherSideManualStepTrimmer?.PossibleValues != null)
                {
                    var otherSideCurrentIndex = Array.IndexOf(otherSideManualStepTrimmer.PossibleValues, otherSideManualStepTrimmer.Value);
                    // The other side moves by the same delta and is clamped to its own range. For
                    // example, with prev 1, new 3 and other current 2 the result is 4, clamped to
                    // 3 when the other side has four values.
                    var otherSideNewIndex = otherSideCurrentIndex + newIndex - prevIndex;
                    otherSideNewIndex = Math.Max(Math.Min(otherSideNewIndex, otherSideManualStepTrimmer.PossibleValues.Length - 1), 0);

                    // If the clamped index equals the current one, the other side is left out of
                    // both the write and the undo action name.
                    if(otherSideNewIndex != otherSideCurrentIndex)
                    {
                        trimmers.Add(new Trimmer { Path = otherSideManualStepTrimmer.Path, Value = otherSideManualStepTrimmer.PossibleValues[otherSideNewIndex] });
                        affectedSides.Add(otherSide);
                    }
                }
            }

            // The changed side's trimmer is always written, after any coupled trimmer in the same
            // batch.
            trimmers.Add(new Trimmer { Path = trimmer.Path, Value = newValue });

            // Any index that is not higher, including equal indexes, is reported as "Decreased".
            bool stepIncreased = newIndex > prevIndex;
            string trimmerName = TrimmerPath.GetPart(trimmer.Path, TrimmerPathKey.Second);
            // The undo action is created before the trimmers are written.
            this.AddStepChangeUndoRedoAction(stepIncreased, trimmerName, affectedSides, sessionId);

            // One call writes both coupled trimmers together.
            this.trimmerManager.Value.ModifyTrimmer(sessionId, trimmers.ToArray());
        }

        /// <summary>
        /// Reads every adaptation manager trimmer for the session. Paths whose second part is in
        /// neither name list are dropped.
        /// </summary>
        private Sideable<AdaptationManagerTrimmers> GetAdaptationManagerTrimmers(string sessionId)
        {
            var adaptationManagerTrimmersQuery = TrimmerPath.Create(SystemPart.RingL, null, "AdaptationManager", null);
            var trimmerPathResult = this.trimmerManager.Value.QueryTrimmerPaths(sessionId, adaptationManagerTrimmersQuery);

            var adaptationManagerTrimmersSimple = trimmerPathResult.Where(path => simpleTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Second))).ToArray();
            var adaptationManagerTrimmersMatrix = trimmerPathResult.Where(path => matrixTrimmerNames.Contains(TrimmerPath.GetPart(path, TrimmerPathKey.Second))).ToArray();
            return this.GetAdaptationManagerTrimmers(sessionId, adaptationManagerTrimmersSimple, adaptationManagerTrimmersMatrix);
        }

        private Sideable<AdaptationManagerTrimmers> GetAdaptationManagerTrimmers(string sessionId, string[] simpleTrimmersQuery, string[] matrixTrimmerQuery)
        {
            // An empty path list gives null instead of calling the trimmer manager;
            // ExtractTrimmers then sets no trimmer of that kind.
            var simpleTrimmers = simpleTrimmersQuery.Length > 0 ? this.trimmerManager.Value.GetTrimmers(sessionId, simpleTrimmersQuery.ToArray()) : null;
            var matrixTrimmers = matrixTrimmerQuery.Length > 0 ? this.trimmerManager.Value.GetMatrixTrimmers(sessionId, matrixTrimmerQuery.ToArray()) : null;
            return new Sideable<AdaptationManagerTrimmers>
            {
                Left = AdaptationManagerTrimmers.ExtractTrimmers(StrictSide.Left, simpleTrimmers, matrixTrimmers),
                Right = AdaptationManagerTrimmers.ExtractTrimmers(StrictSide.Right, simpleTrimmers, matrixTrimmers)
            };
        }

        /// <summary>
        /// The undo action name is built from the prefix, trimmer name, direction and the affected
        /// sides.
        /// </summary>
        private void AddStepChangeUndoRedoAction(bool stepIncreased, string trimmerName, List<StrictSide> affectedSides, string sessionId)
        {
            string statusTextKey = UndoRedoActionHelper.GetUndoRedoActionName(UndoRedoPrefix + trimmerName + "." + (stepIncreased ? "Increased" : "Decreased"), affectedSides.ToArray());
            this.undoRedoManager.Value.CreateUndoAction(sessionId, statusTextKey);
        }
    }
}
