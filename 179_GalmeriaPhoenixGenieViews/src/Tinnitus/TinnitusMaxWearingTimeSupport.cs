/*
 * Keeps the tinnitus graph views informed about whether to show a warning evoker with the maximum
 * wearing time, one side at a time. SubscribeToEvents has to be called before any handler runs,
 * and UnsubscribeFromEvents removes the same five handlers again; all of them are delivered on the
 * main thread. Each handler narrows its event to a side, to a set of view names or to both, and
 * then goes through the RaiseEvokerUpdateSuggestedIfNeeded overloads. Those overloads resolve the
 * active program, read the tinnitus state and the wearing time from the managers, and publish a
 * GraphEvokerUpdateSuggestedEvent. The only state the class keeps is its lazy services and the
 * fixed view names for each side.
 */
using System;
using System.Linq;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;
using Galmeria.Phoenix.BusinessLogic.TinnitusManager;
using Galmeria.Phoenix.BusinessLogic.TrimmerManager;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.Core;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.CrossCutting.Events;
// using Galmeria.Phoenix.Core.Contracts;

namespace Galmeria.Phoenix.GenieViews.Tinnitus
{
    [Export(typeof(ITinnitusMaxWearingTimeSupport))]
    public class TinnitusMaxWearingTimeSupport : ITinnitusMaxWearingTimeSupport
    {
        private Lazy<IEventAggregator> eventAggregator;
        private Lazy<IFittingSupport> fittingSupport;
        private Lazy<IProgramManager> programManager;
        private Lazy<ITinnitusManager> tinnitusManager;
        private Lazy<ITrimmerManager> trimmerManager;
        private Lazy<IPhoenixStringResolver> stringResolver;

        /// <summary>
        /// Each side has two graph views, a docked one and a floating one, and side-wide updates
        /// are sent to both of them.
        /// </summary>
        private readonly Sideable<string[]> supportedGraphViews = new Sideable<string[]>
        {
            Left = new[] { "TinnitusGraphLeftView", "FloatingTinnitusGraphLeftView" },
            Right = new[] { "TinnitusGraphRightView", "FloatingTinnitusGraphRightView" }
        };

        /// <summary>
        /// The resolved header text is used as a format string, with the wearing time as its only
        /// argument.
        /// </summary>
        private const string HeaderFormatKey = "String.Tinnitus.MaxWearingTime.Evoker.Header.Format(Hours)";
        private const string ContentKey = "String.Tinnitus.MaxWearingTime.Evoker.Content";

        [ImportingConstructor]
        public TinnitusMaxWearingTimeSupport(Lazy<IEventAggregator> eventAggregator,
                                             Lazy<IFittingSupport> fittingSupport,
                                             Lazy<IProgramManager> programManager,
                                             Lazy<ITinnitusManager> tinnitusManager,
                                             Lazy<ITrimmerManager> trimmerManager,
                                             Lazy<IPhoenixStringResolver> stringResolver)
        {
            this.eventAggregator = eventAggregator;
            this.fittingSupport = fittingSupport;
            this.programManager = programManager;
            this.tinnitusManager = tinnitusManager;
            this.trimmerManager = trimmerManager;
            this.stringResolver = stringResolver;
        }

        /// <summary>
        /// Subscribes only and does no initial publish, so the views get their first update from
        /// the next event that arrives.
        /// </summary>
        public void SubscribeToEvents()
        {
            this.eventAggregator.Value.Subscribe<TrimmerChangedEvent>(OnTrimmerChanged, EventThread.Main);
            this.eventAggregator.Value.Subscribe<AfterNewViewActivated>(OnAfterNewViewActivated, EventThread.Main);
            this.eventAggregator.Value.Subscribe<ApplicationLanguageChangedEvent>(OnLanguageChanged, EventThread.Main);
            this.eventAggregator.Value.Subscribe<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested, EventThread.Main);
            this.eventAggregator.Value.Subscribe<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged, EventThread.Main);
        }

        public void UnsubscribeFromEvents()
        {
            this.eventAggregator.Value.Unsubscribe<TrimmerChangedEvent>(OnTrimmerChanged);
            this.eventAggregator.Value.Unsubscribe<AfterNewViewActivated>(OnAfterNewViewActivated);
            this.eventAggregator.Value.Unsubscribe<ApplicationLanguageChangedEvent>(OnLanguageChanged);
            this.eventAggregator.Value.Unsubscribe<InstrumentSettingsRequerySuggestedEvent>(OnInstrumentSettingsRequerySuggested);
            this.eventAggregator.Value.Unsubscribe<ProgramManagerStateChangedEvent>(OnProgramManagerStateChanged);
        }

        private void OnLanguageChanged(ApplicationLanguageChangedEvent e)
        {
            RaiseEvokerUpdateSuggestedIfNeeded();
        }

        /// <summary>
        /// Only an activated tinnitus graph view gets refreshed, and the update is sent to that
        /// view alone. For example, "FloatingTinnitusGraphRightView" matches only the right list,
        /// so one right-side update is published with just that name as its target.
        /// </summary>
        private void OnAfterNewViewActivated(AfterNewViewActivated e)
        {
            if (supportedGraphViews.Left.Contains(e.ViewName))
            {
                RaiseEvokerUpdateSuggestedIfNeeded(new[] { e.ViewName }, StrictSide.Left);
            }

            if (supportedGraphViews.Right.Contains(e.ViewName))
            {
                RaiseEvokerUpdateSuggestedIfNeeded(new[] { e.ViewName }, StrictSide.Right);
            }
        }

        /// <summary>
        /// Trimmer changes from any other fitting session are ignored.
        /// </summary>
        private void OnTrimmerChanged(TrimmerChangedEvent e)
        {
            if (fittingSupport.Value.SessionId != e.FittingSessionId)
            {
                return;
            }

            var slot = programManager.Value.GetActiveProgram(e.FittingSessionId);

            // Both sides are checked, because one change may touch trimmers of either ear. Each
            // side publishes only if its own paths match.
            CheckMaxWearingTimeTrimmer(e.TrimmerPath, StrictSide.Left, slot);
            CheckMaxWearingTimeTrimmer(e.TrimmerPath, StrictSide.Right, slot);
        }

        /// <summary>
        /// Republishes for both sides only when this session's active program has changed. A change
        /// in any other state is ignored, because the program slot decides which wearing-time
        /// trimmer is read.
        /// </summary>
        private void OnProgramManagerStateChanged(ProgramManagerStateChangedEvent e)
        {
            if (fittingSupport.Value.SessionId != e.FittingSessionId || !e.IsActiveProgramChanged)
            {
                return;
            }

            RaiseEvokerUpdateSuggestedIfNeeded();
        }

        private void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent e)
        {
            RaiseEvokerUpdateSuggestedIfNeeded();
        }

        /// <summary>
        /// Raises an update for a side when the changed paths include that side's wearing-time
        /// trimmer in the given program, or the on/off trimmer, which is not tied to a side. An
        /// on/off change therefore refreshes both sides.
        /// </summary>
        private void CheckMaxWearingTimeTrimmer(string[] trimmerPaths, StrictSide side, ProgramSlot programSlot)
        {
            var programName = programSlot.ToLocatorName();

            if (TinnitusTrimmerHelper.ContainsTinnitusMaxWearingTimeTrimmer(trimmerPaths, programName, side.ToString()) ||
                TinnitusTrimmerHelper.ContainsTinnitusOnOffTrimmer(trimmerPaths, programName))
            {
                // Targets both graph views of the side, using the program slot that the event
                // handler already resolved.
                RaiseEvokerUpdateSuggestedIfNeeded(side, programSlot, supportedGraphViews.Value(side));
            }
        }

        /// <summary>
        /// A full refresh of both sides, used when the language, the instrument settings or the
        /// active program change.
        /// </summary>
        private void RaiseEvokerUpdateSuggestedIfNeeded()
        {
            RaiseEvokerUpdateSuggestedIfNeeded(supportedGraphViews.Value(StrictSide.Left), StrictSide.Left);
            RaiseEvokerUpdateSuggestedIfNeeded(supportedGraphViews.Value(StrictSide.Right), StrictSide.Right);
        }

        /// <summary>
        /// Looks up the active program of the current session before publishing for the given
        /// views.
        /// </summary>
        private void RaiseEvokerUpdateSuggestedIfNeeded(string[] targetViewNames, StrictSide side)
        {
            var programSlot = programManager.Value.GetActiveProgram(fittingSupport.Value.SessionId);
            RaiseEvokerUpdateSuggestedIfNeeded(side, programSlot, targetViewNames);
        }

        /// <summary>
        /// Publishes on every call, not only when a warning applies. When the warning does not
        /// apply, the event carries Collapsed visibility, which hides an evoker left from earlier.
        /// </summary>
        private void RaiseEvokerUpdateSuggestedIfNeeded(StrictSide side, ProgramSlot programSlot, string[] targetViewNames)
        {
            var isTinnitusOn = tinnitusManager.Value.IsTinnitusOn(fittingSupport.Value.SessionId);
            // The safety check returns a value for each side, and only this side's flag is used.
            var isSafetyLevelExceeded = tinnitusManager.Value.IsSafetyLevelExceeded(fittingSupport.Value.SessionId, programSlot).Value(side);
            double? maxWearingTime = GetMaxWearingTime(side, programSlot);
            var evokerContent = stringResolver.Value.GetString(ContentKey);
            // The header is built only when tinnitus is on and the safety level is exceeded; the
            // content text is always resolved. The language handler relies on this to refresh both
            // texts.
            var evokerHeader = isTinnitusOn && isSafetyLevelExceeded ? string.Format(stringResolver.Value.GetString(HeaderFormatKey), maxWearingTime) : null;

            // The evoker becomes visible only if tinnitus is on, the level is exceeded and a
            // wearing time was found. For example, true, true and 8.0 give Visible with the header
            // formatted with 8. If no wearing time is found, the event is Collapsed even when a
            // header was formatted.
            eventAggregator.Value.Publish(new GraphEvokerUpdateSuggestedEvent
                                          {
                                              EvokerContent = evokerContent,
                                              EvokerHeader = evokerHeader,
                                              EvokerVisibility = isTinnitusOn && isSafetyLevelExceeded && maxWearingTime.HasValue ?
                                                                 System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed,
                                              EvokerSeverity = Severity.Warning,
                                              TargetViewNames = targetViewNames
                                          });
        }

        private string CreateMaxWearingTimeQuery(StrictSide side, ProgramSlot programSlot)
        {
            return TrimmerPath.Create(SystemPart.Instrument, side, programSlot, "Tinnitus", "MaxWearingTime");
        }

        /// <summary>
        /// Finds the instrument wearing-time trimmer for the side and program, and returns the
        /// first number of its first row. If the trimmer list, the row list or the row is null or
        /// empty, the result is null. For example, trimmers whose first Value is [[12, 16]] yield
        /// 12.
        /// </summary>
        private double? GetMaxWearingTime(StrictSide side, ProgramSlot programSlot)
        {
            var query = CreateMaxWearingTimeQuery(side, programSlot);

            var queryResult = trimmerManager.Value.QueryTrimmerPaths(fittingSupport.Value.SessionId, query);

            var maxWearingTimeTrimmers = trimmerManager.Value.GetMatrixTrimmers(fittingSupport.Value.SessionId, queryResult);

            if (maxWearingTimeTrimmers == null || !maxWearingTimeTrimmers.Any())
            {
                return null;
            }

            var generalValues = maxWearingTimeTrimmers.First().Value;

            if (generalValues == null || !generalValues.Any())
            {
                return null;
            }

            var maxWearingTimeValues = generalValues.First();

            if (maxWearingTimeValues == null || !maxWearingTimeValues.Any())
            {
                return null;
            }

            // Multiple gain sections are not supported
            // Therefore pick the first one
            return maxWearingTimeValues.First();
        }
    }
}
