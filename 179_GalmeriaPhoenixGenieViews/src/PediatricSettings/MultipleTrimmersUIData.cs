/*
 * Builds a selectable option list for one side from a set of trimmer parameters and keeps it in
 * step with the trimmer values of the current fitting session. Initialize resolves the parameters
 * to concrete trimmer paths, reads the trimmers and stores their first values. Subclasses map
 * those values to the selected option and supply the options. Update re-reads the trimmers after a
 * TrimmerChangedEvent from the same session. The reset methods change the cached Trimmer objects
 * in place and then write them all back through SetOptions.
 */
using System.Collections.Generic;
using System.Linq;
// using Syrora.MpConfig.Contracts;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.BusinessLogic.UndoRedoManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;

namespace Galmeria.Phoenix.GenieViews.PediatricSettings
{
    public abstract class MultipleTrimmersUIData : HierarchicalUIData
    {
        /// <summary>
        /// Services wrapped in Lazy are resolved on first Value access, so none of them is touched
        /// until Initialize or an event call needs it.
        /// </summary>
        private readonly System.Lazy<IEventAggregator> eventAggregator;
        private readonly System.Lazy<IFittingSupport> fittingSupport;
        private readonly System.Lazy<ISelectionSupport> selectionSupport;

        protected MultipleTrimmersUIData(
            StrictSide side,
            string trimmerName,
            IReadOnlyCollection<TrimmerParameter> trimmerParameters,
            System.Lazy<ITrimmerManager> trimmerManager, System.Lazy<IUndoRedoManager> undoRedoManager,
            System.Lazy<IProgramManager> programManager,
            System.Lazy<IEventAggregator> eventAggregator,
            System.Lazy<IFittingSupport> fittingSupport,
            System.Lazy<ISelectionSupport> selectionSupport)
        {
            this.eventAggregator = eventAggregator;
            this.fittingSupport = fittingSupport;
            this.selectionSupport = selectionSupport;

            TrimmerNames = trimmerParameters;
            // trimmerParameters must be non-empty, because First throws InvalidOperationException
            // otherwise; the unit is taken from the first parameter alone.
            TrimmerUnit = trimmerParameters.First().Unit.ToString();
            TrimmerManager = trimmerManager;
            UndoRedoManager = undoRedoManager;
            ProgramManager = programManager;
            Side = side;
            Id = trimmerName;
        }

        protected IReadOnlyCollection<TrimmerParameter> TrimmerNames { get; }
        protected string TrimmerUnit { get; }
        protected System.Lazy<ITrimmerManager> TrimmerManager { get; }
        protected System.Lazy<IUndoRedoManager> UndoRedoManager { get; }
        protected System.Lazy<IProgramManager> ProgramManager { get; }
        protected StrictSide Side { get; }
        protected IReadOnlyCollection<Trimmer> Trimmers { get; private set; }
        protected Dictionary<string, string> InitialValues { get; private set; }
        /// <summary>
        /// Holds a deferred SelectMany query, so each ToArray call on it (in Initialize and in
        /// every Update) runs QueryTrimmerPaths again.
        /// </summary>
        public IEnumerable<string> QueriedPaths { get; private set; }

        public void Initialize()
        {
            // Both flags start false and are only set by InitializeStatus, so they stay false when
            // the side has no instrument.
            IsAvailable = false;
            IsEnabled = false;

            // A whole-system parameter maps to SystemPart.Both and any other maps to
            // SystemPart.HearingInstrument, always for this instance's Side.
            var trimmerPaths = TrimmerNames.Select(trimmerParams =>
                TrimmerPath.Create(
                    trimmerParams.IsScopeWholeSystem
                        ? SystemPart.Both
                        : SystemPart.HearingInstrument,
                    Side,
                    unitName: trimmerParams.Unit.ToString(),
                    trimmerName: trimmerParams.TrimmerName));

            QueriedPaths = trimmerPaths
                .SelectMany(q => TrimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, q));

            Trimmers = TrimmerManager.Value.GetTrimmers(fittingSupport.Value.SessionId, QueriedPaths.ToArray());
            // Snapshot used by ResetToInitialValue; ToDictionary throws if two trimmers share a
            // path.
            InitialValues = Trimmers.ToDictionary(t => t.Path, t => t.Value);

            if (selectionSupport.Value.HasInstrument(Side))
            {
                Items.Reset(GetOptions());
                InitializeStatus();

                var selected = SelectedOptionFromTrimmers(Trimmers);
                // If no item's Id matches the string from the subclass, SelectedItem becomes null
                // and so does DescriptionKey.
                SelectedItem = Items.FirstOrDefault(option => option.Id == selected);
                DescriptionKey = SelectedItem?.DescriptionKey;
            }
        }

        protected abstract IEnumerable<UICommand> GetOptions();

        protected abstract string SelectedOptionFromTrimmers(IReadOnlyCollection<Trimmer> trimmers);

        protected void SetOptions()
        {
            // Writes the current values of every cached trimmer, so callers change Trimmers in
            // place first and call this last.
            TrimmerManager.Value.ModifyTrimmer(fittingSupport.Value.SessionId, Trimmers.ToArray());
        }

        public void Update()
        {
            // Re-reads the values without changing Items or the Available and Enabled flags; only
            // the selection and description follow the new values.
            Trimmers = TrimmerManager.Value.GetTrimmers(fittingSupport.Value.SessionId, QueriedPaths.ToArray());
            var selected = SelectedOptionFromTrimmers(Trimmers);
            SelectedItem = Items.FirstOrDefault(option => option.Id == selected);
            DescriptionKey = SelectedItem?.DescriptionKey;
        }

        public virtual void SetPrescribedValue(Trimmer[] prescribedTrimmers)
        {
            // Prescribed trimmers whose path is not among this instance's trimmers are dropped
            // before the subclass maps them. The resulting option is then flagged as preferred,
            // and every other item is unflagged.
            var validPrescribedTrimmers = prescribedTrimmers.Where(prescribedTrimmer => Trimmers.Any(definedTrimmer => definedTrimmer.Path.Equals(prescribedTrimmer.Path)));
            var preferred = SelectedOptionFromTrimmers(validPrescribedTrimmers.ToArray());
            Items.OfType<UICommand>().ForEach(item => item.IsPreferred = item.Id == preferred);
        }

        public virtual void ResetToPrescribedValue(Trimmer[] prescribedTrimmers)
        {
            // Inner join on Path: a cached trimmer with no prescribed counterpart keeps its value,
            // and prescribed trimmers for other paths are ignored.
            Trimmers.Join(
                prescribedTrimmers,
                outer => outer.Path,
                inner => inner.Path,
                (outer, inner) => new { Trimmer = outer, PrescValue = inner.Value })
                .ForEach(x => x.Trimmer.Value = x.PrescValue);

            SetOptions();
        }

        public virtual void ResetToInitialValue()
        {
            // Each cached path must exist in InitialValues; otherwise the indexer throws
            // KeyNotFoundException.
            Trimmers.ForEach(t => t.Value = InitialValues[t.Path]);
            SetOptions();
        }

        public void SubscribeToEvents()
        {
            // Handlers run on the dispatcher thread; UnsubscribeFromEvents must be called to stop
            // updates for this instance.
            eventAggregator.Value.Subscribe<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.Dispatcher);
        }

        public void UnsubscribeFromEvents()
        {
            eventAggregator.Value.Unsubscribe<TrimmerChangedEvent>(OnTrimmerChanged);
        }

        protected virtual bool AreMultipleTrimmersAvailable()
        {
            // Available only when the queried paths resolved to at least one trimmer.
            return Trimmers.Any();
        }

        protected virtual bool AreMultipleTrimmersEnabled()
        {
            return true;
        }

        private void InitializeStatus()
        {
            IsAvailable = AreMultipleTrimmersAvailable();
            IsEnabled = AreMultipleTrimmersEnabled();
        }

        private void OnTrimmerChanged(TrimmerChangedEvent eventData)
        {
            // Events from other fitting sessions are ignored, so only changes in the active
            // session trigger a re-read.
            if (eventData.FittingSessionId != fittingSupport.Value.SessionId)
            {
                return;
            }

            Update();
        }
    }
}
