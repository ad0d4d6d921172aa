/*
 * Builds the fitting-graph header that names the active program and its rationale for one side of
 * a session. GetHeader checks that the side has an instrument, then reads the active program slot
 * and the current configuration from the program manager and turns the slot into an index into
 * that side's program array. The program info provider then formats the header. Initialize adds a
 * program-manager state subscription on top of the base class's settings subscription, and
 * Uninitialize removes both. Each event raises the base header-update event so listeners call
 * GetHeader again.
 */
using System;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(typeof(ActiveProgramNameGraphHeaderProvider), IsSingleton = false)]
    public class ActiveProgramNameGraphHeaderProvider : GraphHeaderProviderBase
    {
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        [ImportingConstructor]
        public ActiveProgramNameGraphHeaderProvider(Lazy<IEventAggregator> eventAggregator, Lazy<IProgramManager> programManager, Lazy<ISelectionSupport> selectionSupport, Lazy<IProgramInfoProvider> programInfoProvider) : base(eventAggregator)
        {
            this.programManager = programManager;
            this.selectionSupport = selectionSupport;
            this.programInfoProvider = programInfoProvider;
        }

        /// <summary>
        /// Importing factory delegate; each call yields a separate instance with its own
        /// subscriptions.
        /// </summary>
        [ImportingFactory]
        public delegate ActiveProgramNameGraphHeaderProvider Factory();

        public override void Initialize()
        {
            base.Initialize();

            EventAggregator.Subscribe<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        public override void Uninitialize()
        {
            base.Uninitialize();

            EventAggregator.Unsubscribe<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        /// <summary>
        /// Returns null when the side has no instrument or the active index does not address a
        /// program on that side.
        /// </summary>
        public override string GetHeader(string sessionId, StrictSide side)
        {
            if (!selectionSupport.Value.HasInstrument(side))
                return null;

            ProgramSlot activeProgram = programManager.Value.GetActiveProgram(sessionId);
            Sideable<InstrumentPrograms> config = programManager.Value.GetCurrentConfiguration(sessionId);
            int activeIndex = ProgramManagerHelper.ToProgramIndex(activeProgram);
            var singleConfig = config.Value(side);
            // The index must be non-negative and below the array length. For example, index 3 with
            // three programs on this side fails the check and the method returns null instead of
            // indexing out of range.
            if (activeIndex >= 0 &&
                singleConfig.Programs.Length > activeIndex)
            {
                ProgramTemplate program = singleConfig.Programs[activeIndex].ProgramValue;
                Rationale rationale = singleConfig.Programs[activeIndex].RationaleValue;
                // With the program number shown, the slot itself goes to the display string.
                // Otherwise only the names are passed, and the null-conditionals let a missing
                // program or rationale pass a null name rather than throw.
                return ShowProgramNumber ? programInfoProvider.Value.GetProgramHeaderDisplayString(activeProgram, program, rationale) : 
                                            programInfoProvider.Value.GetProgramHeaderString(program?.Name, rationale?.Name);
            }

            return null;
        }

        /// <summary>
        /// Derived classes can override this to false to get the name-only header without the slot.
        /// </summary>
        protected virtual bool ShowProgramNumber => true;

        /// <summary>
        /// Runs on every program-manager state change, since any change may alter the active
        /// program or its configuration.
        /// </summary>
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            RaiseHeaderUpdateSuggestedEvent();
        }

    }
}
