/*
 * Draws one ear's fitting-range graph: shaded areas for the instrument's fitting ranges,
 * fitting-level markers at a fixed frequency, and the session's Bc and Ac audiogram curves, on a
 * logarithmic frequency axis against a linear level axis. Initialize and the event handlers run
 * the same chain: UpdateInstrument reads the side's instrument and refreshes the cached filter
 * overview, UpdateEarpiece picks the selected earpiece, and UpdateFittingRangesData and
 * UpdateMarkers rebuild their curves from that state. UpdateCurves then merges the audiogram,
 * range and marker curves, sorts them and resets the bound Curves collection. Instrument, setup,
 * filter and earpiece are written by the first two steps and read by the later ones, so that order
 * matters. Selection and acoustics events are only handled when their session is an active
 * temporary session of the listed owners.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.BusinessLogic.AcousticsManager;
using Galmeria.Phoenix.BusinessLogic.InstrumentSelectionManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;
using Galmeria.Phoenix.CommonUI.Preferences; // PreferenceChangedEvent (the preference paths it compares)

namespace Galmeria.Phoenix.GenieViews.FittingRangesGraph
{
    [Export(typeof(FittingRangesGraphViewModel), IsSingleton = false)]
    public class FittingRangesGraphViewModel : PhoenixViewModelBase, ILoggable
    {
        /// <summary>
        /// Feature overview for the current filter; it is fetched again only when UpdateInstrument
        /// sees a filter that differs by style, and UpdateMarkers reads its fitting levels.
        /// </summary>
        private FilterResult setup;
        /// <summary>
        /// Last filter built from the instrument, kept so UpdateInstrument can skip refetching
        /// setup when nothing relevant changed.
        /// </summary>
        private InstrumentFilter filter;
        /// <summary>
        /// Selected earpiece for this side, or null when none is selected; passed with Instrument
        /// to the range provider.
        /// </summary>
        private AcousticOption earpiece;

        private FittingRangesDataProvider fittingRangesProvider;
        private readonly IAudiogramDataProvider audiogramProvider;

        private readonly Lazy<IAudiogramGraphConfig> audiogramGraphConfig;
        private readonly Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport;
        private const string CurvesSortingContext = "Graph.Curves.FittingRanges";
        private const int FittingLevelDefaultFrequency = 4000;

        protected InstrumentKey Instrument { get; private set; }

        private readonly Lazy<IAcousticsManager> acousticsManager;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<ITemporarySessionManager> temporarySessionManager;
        private readonly Lazy<ISelectionSupport> selectionSupport;
        /// <summary>
        /// Audiogram curves rebuilt by UpdateAudiogramData and kept between selection changes, so
        /// other updates can merge them again without reloading.
        /// </summary>
        private readonly List<Curve> audiogramCurves;

        public bool ShowAxes { get; set; } = true;

        protected Lazy<IInstrumentSelectionManager> InstrumentSelectionManager { get; }

        protected Lazy<IInstrumentSelectionSupport> InstrumentSelectionSupport { get; }

        private readonly Lazy<ILogging<FittingRangesGraphViewModel>> logging;

        /// <summary>
        /// Area curves for the current instrument and earpiece; cleared and refilled by
        /// UpdateFittingRangesData.
        /// </summary>
        protected List<Curve> FittingRangesCurves { get; }

        /// <summary>
        /// Single curve holding all fitting-level markers, or null when there is no instrument or
        /// no fitting levels; UpdateCurves adds it only when it is not null.
        /// </summary>
        protected Curve MarkersCurve;

        /// <summary>
        /// Only temporary sessions started by these owners are treated as this graph's sessions
        /// when looking up the first active session or checking event session ids.
        /// </summary>
        private readonly TemporarySessionOwner[] friendlyTemporarySessionOwners =
        {
            TemporarySessionOwner.CommonOwners.Acoustics
        };

        /// <summary>
        /// Fixed wide ratio; it is initialized in Initialize and uninitialized in
        /// CleanupAfterClosing, and its change event is wired in the subscribe and unsubscribe
        /// overrides.
        /// </summary>
        private readonly IAspectRatioProvider aspectRatioProvider = new FixedAspectRatioProvider(GraphAspectRatio.Wide);

        [ImportingConstructor]
        public FittingRangesGraphViewModel(
            Lazy<IAcousticsManager> acousticsManager,
            Lazy<ISortingService> sortingService,
            Lazy<IInstrumentSelectionManager> instrumentSelectionManager,
            Lazy<IInstrumentSelectionSupport> instrumentSelectionSupport,
            Lazy<IAudiogramGraphConfig> audiogramGraphConfig,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport,
            AudiogramDataProvider.Factory audiogramDataProviderFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<FittingRangesGraphViewModel>> logging = null)
            : base(viewModelSupport)
        {
            this.logging = logging;
            this.acousticsManager = acousticsManager;
            this.sortingService = sortingService;
            InstrumentSelectionManager = instrumentSelectionManager;
            InstrumentSelectionSupport = instrumentSelectionSupport;
            this.audiogramGraphConfig = audiogramGraphConfig;
            this.temporarySessionManager = temporarySessionManager;
            this.selectionSupport = selectionSupport;
            this.audiogramPreferenceSupport = audiogramPreferenceSupport;

            XAxis = new GraphAxisData();
            YAxis = new GraphAxisData();
            Curves = new UICollection<Curve>();

            audiogramProvider = audiogramDataProviderFactory();
            audiogramCurves = new List<Curve>();
            FittingRangesCurves = new List<Curve>();
            // Empty style and family arrays give UpdateInstrument a non-null filter to compare
            // against on its first call.
            filter = new InstrumentFilter { Styles = Array.Empty<string>(), FamilyKey = Array.Empty<FamilyKey>() };
        }

        /// <summary>
        /// Set by the owning view before Initialize, because every lookup for instrument,
        /// acoustics, audiogram and markers is keyed by it.
        /// </summary>
        public StrictSide Side { get; set; }

        public string SideName => Side.ToString();

        public string AspectRatio
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        public GraphAxisData XAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set { SetBackingValue(value); }
        }

        public GraphAxisData YAxis
        {
            get { return GetBackingValue<GraphAxisData>(); }
            private set { SetBackingValue(value); }
        }

        /// <summary>
        /// Puts the level axis on the side opposite Side, as given by Flip.
        /// </summary>
        public string YAxisPlacement => Side.Flip().ToString();

        public UICollection<Curve> Curves
        {
            get { return GetBackingValue<UICollection<Curve>>(); }
            private set { SetBackingValue(value); }
        }

        public ICommand HelpCommand { get; private set; }

        public ILogging Logging { get { return logging?.Value; } }

        /// <summary>
        /// Axis data is set before UpdateAspectRatio, which reads XAxis.AxisType;
        /// UpdateAudiogramData runs last and ends in UpdateCurves, so the first full curve set is
        /// published only once instrument, ranges and markers are ready.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            aspectRatioProvider.Initialize();
            InitializeFittingRangesDataProvider();
            SetAxisData();
            UpdateAspectRatio();
            // May return no session; the same value is passed to both updates so instrument and
            // earpiece come from one session.
            var sessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            UpdateInstrument(sessionId);
            UpdateEarpiece(sessionId);
            UpdateFittingRangesData();
            UpdateMarkers();
            UpdateAudiogramData();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();
            aspectRatioProvider.Uninitialize();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            HelpCommand = new UICommand(OpenHelp)
            {
                LabelKey = "String.Common.Command.Help.Graph.Label"
            };
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            SubscribeToEvent<SelectionChangedEvent>(OnSelectionChanged);
            SubscribeToEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            SubscribeToEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            SubscribeToEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            SubscribeToEvent<SessionDataChangedEvent>(OnSessionDataChanged);

            if (aspectRatioProvider != null)
            {
                aspectRatioProvider.AspectRatioChanged += OnAspectRatioChanged;
            }
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            UnsubscribeFromEvent<SelectionChangedEvent>(OnSelectionChanged);
            UnsubscribeFromEvent<AcousticsChangedEvent>(OnAcousticsChanged);
            UnsubscribeFromEvent<TemporarySessionStartedEvent>(OnTemporarySessionStarted);
            UnsubscribeFromEvent<TemporarySessionEndedEvent>(OnTemporarySessionEnded);
            UnsubscribeFromEvent<SessionDataChangedEvent>(OnSessionDataChanged);

            if (aspectRatioProvider != null)
            {
                aspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;
            }
        }

        /// <summary>
        /// Refreshes everything, audiograms included, when the event targets either the main
        /// fitting session or an active temporary session of the listed owners.
        /// </summary>
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            if (eventData.FittingSessionId == ActiveFittingSessionId ||
                temporarySessionManager.Value.GetActiveSessionIds(friendlyTemporarySessionOwners).Contains(eventData.FittingSessionId))
            {
                UpdateInstrument(eventData.FittingSessionId);
                UpdateEarpiece(eventData.FittingSessionId);
                UpdateFittingRangesData();
                UpdateMarkers();
                UpdateCurves();
                UpdateAudiogramData();
            }
        }

        protected virtual void InitializeFittingRangesDataProvider()
        {
            fittingRangesProvider = new FittingRangesDataProvider(InstrumentSelectionSupport);
        }

        /// <summary>
        /// Clears first, so a null result from the provider leaves the graph with no range curves
        /// rather than stale ones.
        /// </summary>
        protected virtual void UpdateFittingRangesData()
        {
            FittingRangesCurves.Clear();
            IEnumerable<FittingRange> ranges = fittingRangesProvider.GetFittingRanges(Instrument, earpiece);
            if (ranges == null)
            {
                return;
            }

            ranges.ForEach(fittingRange => FittingRangesCurves.Add(CreateFittingRangeCurve(fittingRange)));
        }

        /// <summary>
        /// Maps the provider's lower and upper point lists into one area curve; only ranges of type
        /// "Total" get a tooltip, the others get none.
        /// </summary>
        protected virtual Curve CreateFittingRangeCurve(FittingRange fittingRange)
        {
            IEnumerable<GraphPoint> lowerPoints = fittingRange.Lower.Select(p => new GraphPoint(p.X, p.Y));
            IEnumerable<GraphPoint> upperPoints = fittingRange.Upper.Select(p => new GraphPoint(p.X, p.Y));

            Func<System.Windows.Point, string> toolTipCreator = null;
            if (fittingRange.RangeType == "Total")
            {
                toolTipCreator = point => "String.FittingRangesGraph.ToolTip".GetString();
            }

            // CurveType combines type and level in invariant culture, for example type "Total" and
            // level "L1" give "FittingRange.Total.L1", which the sorting service uses as a key.
            var curve = new AreaCurve(
                lowerPoints, upperPoints, toolTipCreator)
            {
                CurveType = string.Format(CultureInfo.InvariantCulture, "FittingRange.{0}.{1}", fittingRange.RangeType,
                    fittingRange.FittingLevel)
            };
            return curve;
        }

        /// <summary>
        /// Each fitting level of the overview becomes one named point; levels whose value is NaN
        /// are dropped, so the curve may end up with fewer points than levels, or none.
        /// </summary>
        protected virtual void UpdateMarkers()
        {
            if (Instrument == null)
            {
                MarkersCurve = null;
                return;
            }

            var fittingLevels = setup.FilteredOverview.FittingLevels;
            if (fittingLevels.IsNullOrEmpty())
            {
                MarkersCurve = null;
                return;
            }

            var points = new List<GraphPoint>();
            foreach (var fittingLevel in fittingLevels)
            {
                AddFittingLevelMarker(fittingLevel, points);
            }

            MarkersCurve = new Curve(points)
            {
                CurveType = "FittingLevelsCurve",
                DisplayMarkers = true,
                Side = Side
            };
        }

        /// <summary>
        /// All markers share the x position FittingLevelDefaultFrequency, so they stack vertically;
        /// for example levels valued 50 and 70 give points (4000, 50) and (4000, 70), each labelled
        /// with its level name.
        /// </summary>
        private void AddFittingLevelMarker(string fittingLevel, List<GraphPoint> points)
        {
            var fittingLevelValue = selectionSupport.Value.GetFittingLevelValue(Instrument.InstrumentId, fittingLevel);
            if (double.IsNaN(fittingLevelValue))
            {
                return;
            }

            points.Add(new GraphPoint(FittingLevelDefaultFrequency, fittingLevelValue)
            {
                MarkerName = fittingLevel
            });
        }

        /// <summary>
        /// Union drops curves already present by Curve equality before the markers are appended;
        /// the result is sorted under CurvesSortingContext using CurveType and Label, and Reset
        /// replaces the whole bound collection in one step.
        /// </summary>
        protected void UpdateCurves()
        {
            var sortedCurveList = new List<Curve>(audiogramCurves.Union(FittingRangesCurves));
            if (MarkersCurve != null)
            {
                sortedCurveList.Add(MarkersCurve);
            }

            Curves.Reset(
                sortingService.Value.Sort(
                    CurvesSortingContext,
                    sortedCurveList,
                    curve => curve.CurveType,
                    curve => curve.Label,
                    false));
        }

        /// <summary>
        /// Instrument is overwritten even with null, but in that case filter and setup keep their
        /// previous values, and UpdateMarkers checks Instrument first so it does not use them.
        /// </summary>
        protected virtual void UpdateInstrument(string sessionId)
        {
            var instrument =
                InstrumentSelectionManager.Value.GetInstrumentSelectionSnapshot(sessionId)
                .Value(Side);
            Instrument = instrument;

            if (Instrument == null)
            {
                return;
            }

            // Filter describes the instrument by family, battery size, hardware capabilities,
            // fitting level, style and this side, all read from its instrument id.
            var newFilter = new InstrumentFilter
            {
                FamilyKey = new[] { Instrument.Family },
                BatterySizes = new[] { Instrument.InstrumentId.BatterySize() },
                HardwareCapabilities = Instrument.InstrumentId.HardwareCapabilities(InstrumentSelectionSupport.Value),
                FittingLevels = new[] { Instrument.InstrumentId.FittingLevel() },
                Styles = new[] { Instrument.InstrumentId.Style() },
                Sides = new[] { Side }
            };

            if (!selectionSupport.Value.InstrumentFilterForStyleEquals(filter, newFilter, includeSide: false)) // the interface takes includeSide (this graph's side never changes)
            {
                filter = newFilter;

                // The overview is requested for ActiveFittingSessionId, not the sessionId
                // argument.
                setup = InstrumentSelectionSupport.Value.GetFilteredFeatureOverview(ActiveFittingSessionId, filter);
            }
        }

        private void OpenHelp()
        {
            GetCommand("OpenHelp")?.Execute("Help.Graphs");
        }

        /// <summary>
        /// Point-display changes rebuild the audiogram curves; scale-line changes rewrite the axis
        /// data, whose level axis major step comes from that preference.
        /// </summary>
        private void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            if (e.Path.Equals(GraphPreferencePaths.DisplayCurvePointsPath))
            {
                UpdateAudiogramData();
            }

            if(e.Path.Equals(GraphPreferencePaths.AudiogramScaleLinesPath))
            {
                SetAxisData();
            }
        }

        /// <summary>
        /// Audiograms are not reloaded here; the existing audiogram curves are merged with the new
        /// range and marker curves.
        /// </summary>
        private void OnSelectionChanged(SelectionChangedEvent e)
        {
            using (this.Log().CreatePerformanceSensor("EventHandler", "SelectionChangedEvent+FittingRangesGraphViewModel"))
            {
                if (temporarySessionManager.Value.GetActiveSessionIds(friendlyTemporarySessionOwners)
                    .Contains(e.FittingSessionId))
                {
                    UpdateInstrument(e.FittingSessionId);
                    UpdateEarpiece(e.FittingSessionId);
                    UpdateFittingRangesData();
                    UpdateMarkers();
                    UpdateCurves();
                }
            }
        }

        /// <summary>
        /// Also requires the event's side to match, since acoustics are per ear; markers are not
        /// rebuilt, and only ranges and earpiece change.
        /// </summary>
        private void OnAcousticsChanged(AcousticsChangedEvent e)
        {
            if (temporarySessionManager.Value.GetActiveSessionIds(friendlyTemporarySessionOwners)
                .Contains(e.FittingSessionId)
                && Side == e.Side)
            {
                UpdateInstrument(e.FittingSessionId);
                UpdateEarpiece(e.FittingSessionId);
                UpdateFittingRangesData();
                UpdateCurves();
            }
        }

        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            OnSessionChanged();
        }

        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            OnSessionChanged();
        }

        /// <summary>
        /// Shared by session start, end and data-change events; it uses the first active session of
        /// the listed owners, whichever session raised the event.
        /// </summary>
        private void OnSessionChanged()
        {
            var sessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            UpdateInstrument(sessionId);
            UpdateEarpiece(sessionId);
            UpdateFittingRangesData();
            UpdateMarkers();
            UpdateCurves();
        }

        private void OnSessionDataChanged(SessionDataChangedEvent e)
        {
            OnSessionChanged();
        }

        /// <summary>
        /// Frequency axis runs from 100 to 10000 on a log scale; the level axis runs from -15 to
        /// 125 with labels every 20 from 0, giving 0, 20, and so on up to 120. Label keys are only
        /// set when ShowAxes is true, so ShowAxes must be set before Initialize to take effect.
        /// </summary>
        private void SetAxisData()
        {
            XAxis.Maximum = 10000;
            XAxis.Minimum = 100;
            if (ShowAxes)
            {
                XAxis.LabelKey = "String.Common.Graph.Axis.Hz";
            }
            XAxis.AxisType = AxisType.Logarithmic;
            XAxis.LabelKeyFormatString = "String.Common.Frequency.{0}";
            XAxis.ShowAxis = ShowAxes;

            YAxis.MajorStep = audiogramPreferenceSupport.Value.GetAudiogramScaleLines();
            YAxis.Maximum = 125;
            YAxis.Minimum = -15;
            YAxis.LabelStep = 20;
            YAxis.LabelMinimum = 0;
            if (ShowAxes)
            {
                YAxis.LabelKey = "String.Common.Decibel.Hl";
            }
            YAxis.AxisType = AxisType.Linear;
            YAxis.ShowAxis = ShowAxes;
        }

        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            UpdateAspectRatio();
        }

        /// <summary>
        /// Recomputed from the provider using the x axis type and the audiogram graph name,
        /// whenever the provider raises its change event.
        /// </summary>
        private void UpdateAspectRatio()
        {
            AspectRatio = aspectRatioProvider.AspectRatio(XAxis.AxisType, nameof(Audiogram));
        }

        /// <summary>
        /// Takes the first option tagged Selected whose type is Earpiece; earpiece becomes null
        /// when there is none.
        /// </summary>
        private void UpdateEarpiece(string sessionId)
        {
            var sessionAcoustics = acousticsManager.Value.GetTaggedAcousticOptions(sessionId, Side, AcousticOptionTag.Selected);

            earpiece = sessionAcoustics.FirstOrDefault(acousticOption => acousticOption.AcousticType == AcousticType.Earpiece);
        }

        /// <summary>
        /// Reads the session audiogram set for this side and finishes with UpdateCurves, so a
        /// preference change alone is enough to redraw the graph.
        /// </summary>
        private void UpdateAudiogramData()
        {
            audiogramCurves.Clear();

            var audiogramSet = audiogramProvider.GetSessionAudiogram().Audiograms[Side];

            // Ben curve is added before Ear. An audiogram type with no points produces no curve.
            // Ben/Ear read as 174's Bc/Ac (the bone curve is the one hidden while the BC audiogram is unused, as ToolTipResolver treats "Bc")
            var ben = audiogramSet[AudiogramType.Bc];
            if (ben.Any())
            {
                audiogramCurves.Add(CreateAudiogramCurve(ben, AudiogramType.Bc));
            }

            var ear = audiogramSet[AudiogramType.Ac];
            if (ear.Any())
            {
                audiogramCurves.Add(CreateAudiogramCurve(ear, AudiogramType.Ac));
            }

            UpdateCurves();
        }

        /// <summary>
        /// Points keep their frequency and value; a non-null measurement tag becomes the point's
        /// marker name.
        /// </summary>
        private Curve CreateAudiogramCurve(IEnumerable<AudiogramPoint> audiogram, AudiogramType type)
        {
            var points = new List<GraphPoint>();

            foreach (var audiogramPoint in audiogram)
            {
                var graphPoint = new GraphPoint(audiogramPoint.Frequency, audiogramPoint.Value);
                if (audiogramPoint.MeasurementPointTag != null)
                {
                    graphPoint.MarkerName = audiogramPoint.MeasurementPointTag;
                }

                points.Add(graphPoint);
            }

            // The tooltip depends on whether the BC audiogram is used in the first active
            // temporary session of the listed owners.
            var sessionId = temporarySessionManager.Value.GetFirstActiveSession(friendlyTemporarySessionOwners);
            var toolTipCreator = ToolTipResolver.ResolveAudiogramToolTip(
                type.ToString(),
                audiogramProvider.IsBCAudiogramUsed(sessionId));

            // LabelKey appends the type name, for example Ac gives
            // "String.Common.AudiogramType.Ac"; marker display follows the graph config for that
            // type.
            return new AudiogramCurve(points, toolTipCreator)
            {
                CurveType = type.ToString(),
                Side = Side,
                LabelKey = "String.Common.AudiogramType." + type,
                DisplayMarkers = audiogramGraphConfig.Value.DisplayAudiogramPoints(type),
                IsExcluded = IsCurveExcluded(type)
            };
        }

        /// <summary>
        /// Only the Bc curve can be excluded, and only when IsBCAudiogramUsed(null) is false; the
        /// Ac curve is never excluded.
        /// </summary>
        private bool IsCurveExcluded(AudiogramType type)
        {
            return type == AudiogramType.Bc && !audiogramProvider.IsBCAudiogramUsed(null);
        }
    }
}
