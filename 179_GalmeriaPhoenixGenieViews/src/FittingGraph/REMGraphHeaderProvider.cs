/*
 * Builds the real-ear measurement header that compares the active program's rationale with an
 * external rationale. Derived classes supply the external label and a two-argument format string.
 * GetHeader takes the active program from the program manager, localizes its rationale name, and
 * asks the subclass for the external label. If that label is missing, it uses a default format
 * that shows only the program rationale. Program-manager state changes are subscribed alongside
 * the base settings subscription, and both raise the header-update event.
 */
using System;
using System.Globalization;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using IProgramManager = Galmeria.Phoenix.BusinessLogic.ProgramManager.IProgramManager;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    public abstract class REMGraphHeaderProvider : GraphHeaderProviderBase
    {
        private readonly Lazy<IProgramManager> programManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;

        /// <summary>
        /// May return null or empty to mean no external rationale; GetHeader then uses the default
        /// header.
        /// </summary>
        protected abstract string GetExternalRationaleLabel(string sessionId);
        /// <summary>
        /// Must return a localized format with {0} for the program rationale and {1} for the
        /// external one.
        /// </summary>
        protected abstract string GetHeaderFormat();

        public REMGraphHeaderProvider(Lazy<IEventAggregator> eventAggregator, Lazy<IProgramManager> programManager, Lazy<ISelectionSupport> selectionSupport) : base(eventAggregator)
        {
            this.programManager = programManager;
            this.selectionSupport = selectionSupport;
        }

        public override void Initialize()
        {
            base.Initialize();

            EventAggregator.Subscribe<ProgramManagerStateChangedEvent>(UpdateHeader);

        }

        public override void Uninitialize()
        {
            base.Uninitialize();

            EventAggregator.Unsubscribe<ProgramManagerStateChangedEvent>(UpdateHeader);
        }

        public override string GetHeader(string sessionId, StrictSide side)
        {
            if (!selectionSupport.Value.HasInstrument(side))
                return null;
            
            ProgramSlot activeProgram = programManager.Value.GetActiveProgram(sessionId);
            Sideable<InstrumentPrograms> config = programManager.Value.GetCurrentConfiguration(sessionId);
            int activeIndex = ProgramManagerHelper.ToProgramIndex(activeProgram);
            var singleConfig = config.Value(side);
            // Same bounds rule as the active-program header: a negative index or one at or beyond
            // the program count yields null.
            if (activeIndex >= 0 && singleConfig.Programs.Length > activeIndex)
            {
                Rationale rationale = singleConfig.Programs[activeIndex].RationaleValue;
                // Fetched even when the default format ends up being used.
                string headerFormat = GetHeaderFormat();
                var remRationaleString = $"String.Common.Rationale.{rationale.Name}".GetString();
                var externalRationaleString = GetExternalRationaleLabel(sessionId);
                // Both format strings are localized resources filled with invariant culture. The
                // default format receives only the program rationale, while the subclass format
                // also receives the external label.
                return string.IsNullOrEmpty(externalRationaleString) ?
                    string.Format(CultureInfo.InvariantCulture, "String.FittingGraph.DefaultREMGraphHeader.Format(FittingRationale)".GetString(), remRationaleString) :
                    string.Format(CultureInfo.InvariantCulture,  headerFormat, remRationaleString, externalRationaleString);
            }

            return null;
        }
        private void UpdateHeader(ProgramManagerStateChangedEvent e)
        {
            RaiseHeaderUpdateSuggestedEvent();
        }

    }
}
