/*
 * Builds the data for one side's audiogram graph: the axis ranges and labels, the list of curves,
 * the no-data flag and the aspect ratio. Initialize fills axes first, then curves, then the aspect
 * ratio, which reads the axis type the axes step sets. Curves come from a per-instance data
 * provider: corrected audiograms first, then session audiograms, each filtered by the Supported
 * lists and Side. Ruler curves are then added, and the whole set is sorted before it replaces
 * Curves. Aggregator events, preference changes and aspect-ratio notifications rerun the matching
 * update step, and the handlers are detached again on unsubscribe and cleanup.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Preferences; // PreferenceChangedEvent (172)
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.Configuration.FeatureToggles;
using Galmeria.Phoenix.GenieViews.AudiogramGraph;

namespace Galmeria.Phoenix.GenieViews.AudiogramGraph
{
    /// <summary>
    /// Not a singleton, so each import gets its own view model, with its own provider instance and
    /// its own Side and configuration flags.
    /// </summary>
    [Export(new[] { typeof(AudiogramGraphViewModel) }, IsSingleton = false)]
    public class AudiogramGraphViewModel : PhoenixViewModelBase
    {
        // Context key handed to the sorting service, so curve ordering is looked up under this
        // name rather than shared with other graphs.
        private const string CurvesSortingContext = "Graph.Curves.Audiogram";
        
        // Created once in the constructor from the injected factory; every curve rebuild reads
        // from this same instance.
        private readonly AudiogramSupport.IAudiogramDataProvider provider;

        // The services are Lazy, so none of them is resolved until an update method first touches
        // Value.
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IAudiogramGraphConfig> audiogramGraphConfig;
        private readonly Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport;

        public UIDataItem GraphTitle { get; } = new UIDataItem();

        [ImportingConstructor]
        public AudiogramGraphViewModel(Lazy<ISortingService> sortingService,
            Lazy<IAudiogramGraphConfig> audiogramGraphConfig, IViewModelSupport viewModelSupport, 
            Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport, AudiogramDataProvider.Factory audiogramDataProviderFactory)
            : base(viewModelSupport)
        {
            this.sortingService = sortingService;
            // The factory is invoked here rather than injected as an instance, which gives each
            // view model its own provider.
            provider = audiogramDataProviderFactory();
            this.audiogramGraphConfig = audiogramGraphConfig;
            this.audiogramPreferenceSupport = audiogramPreferenceSupport;

            // Curves and both axes are created up front, so the update methods can fill them in
            // place without null checks.
            Curves = new UICollection<Curve>();
            XAxis = new GraphAxisData();
            YAxis = new GraphAxisData();

            GraphTitle.LabelKey = "String.AudiometricAudiogram.Graph.Title";
        }

        public override void Initialize()
        {
            base.Initialize();

            // The provider can be null here, but UpdateAspectRatio below dereferences it, so it
            // must be assigned before Initialize when the view model is used.
            AspectRatioProvider?.Initialize();
            // Axes must be set before UpdateAspectRatio, which passes XAxis.AxisType to the
            // provider.
            UpdateAxesData();
            UpdateCurvesData();
            UpdateAspectRatio();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Only the provider's own teardown runs here; the AspectRatioChanged handler is
            // removed in UnsubscribeFromEvents.
            AspectRatioProvider?.Uninitialize();
        }

        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // Each subscription here has a matching unsubscription below; a handler added without
            // its counterpart would keep updating a closed graph.
            SubscribeToEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            SubscribeToEvent<AudiogramChangedEvent>(OnAudiogramChanged);
            SubscribeToEvent<BcInclusionChangedEvent>(OnBcInclusionChanged);
            SubscribeToEvent<SessionDataLoadedEvent>(OnSessionDataLoadedEvent);
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<PreferenceChangedEvent>(OnPreferenceChanged);
            UnsubscribeFromEvent<AudiogramChangedEvent>(OnAudiogramChanged);
            UnsubscribeFromEvent<BcInclusionChangedEvent>(OnBcInclusionChanged);
            UnsubscribeFromEvent<SessionDataLoadedEvent>(OnSessionDataLoadedEvent);

            if (AspectRatioProvider != null)
            {
                // Detaching here covers the handler attached in the AspectRatioProvider setter,
                // which would otherwise outlive the view model's subscriptions.
                AspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;
            }
        }
        
        protected override void AddCommands()
        {
            base.AddCommands();
            HelpCommand = new UICommand(ExecuteHelp) { LabelKey = "String.Common.Command.Help.Graph.Label" };
            // Magnify reuses a command registered elsewhere under the floating-graph id instead of
            // creating one.
            MagnifyCommand = GetCommand(GraphName.OpenFloatingGraphCommandId);
        }

        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Requery events for other fitting sessions are ignored, so only the active session's
            // graph is rebuilt.
            if (eventData.FittingSessionId == ActiveFittingSessionId)
            {
                UpdateCurvesData();
            }
        }

        public bool IsAudiometricAudiogramGraph { get; set; }

        public IAspectRatioProvider AspectRatioProvider
        {
            get => GetBackingValue<IAspectRatioProvider>();
            set
            {
                // The handler is removed from the old provider before the value is replaced, so a
                // swapped-out provider no longer triggers updates here.
                if (AspectRatioProvider != null)
                {
                    AspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;
                }

                SetBackingValue(value);

                if (value != null)
                {
                    value.AspectRatioChanged += OnAspectRatioChanged;
                }
            }
        }

        // These configuration properties are plain auto-properties and are read only when an
        // update method runs, so they must be set before Initialize to take effect.
        public IEnumerable<double> XAxisRulers { get; set; }
        public IEnumerable<double> YAxisRulers { get; set; }
        public IEnumerable<AudiogramSupport.AudiogramType> SupportedAudiogramCurves { get; set; }
        public IEnumerable<AudiogramSupport.CorrectedAudiogramType> SupportedCorrectedAudiogramCurves { get; set; }

        public bool CanMagnify { get; set; }

        public bool IsZentatraDisabled => !IsFeatureEnabled(FeatureName.ZENTATRA);

        public bool ShowAxes { get; set; }

        public bool ShowGraphTitle { get; set; }

        public bool ShowGraphLegend { get; set; }

        public bool ShouldShowNoData { get; set; }

        public bool ShowNoData
        {
            // Both conditions must hold: the stored flag says no curves exist, and
            // ShouldShowNoData says the host wants the no-data display at all.
            get => ShouldShowNoData && GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public ICommand HelpCommand { get; private set; }
        public ICommand MagnifyCommand { get; private set; }

        public StrictSide Side { get; set; }

        public GraphAxisData XAxis
        {
            get => GetBackingValue<GraphAxisData>();
            private set => SetBackingValue(value);
        }

        public GraphAxisData YAxis
        {
            get => GetBackingValue<GraphAxisData>();
            private set => SetBackingValue(value);
        }

        public string AspectRatio
        {
            get => GetBackingValue<string>();
            private set => SetBackingValue(value);
        }

        public UICollection<Curve> Curves
        {
            get => GetBackingValue<UICollection<Curve>>();
            private set => SetBackingValue(value);
        }

        public GraphName GraphName { get; set; }
        public bool ReduceAxisRanges { get; set; }
        public bool UnifyHorizontalMargins { get; set; }

        private void ExecuteHelp()
        {
            ((ICommand) GetCommand("OpenHelp")).Execute("Help.13_Selection_Audiogram");
        }
        
        private void OnAudiogramChanged(AudiogramChangedEvent e)
        {
            UpdateCurvesData();
        }

        private void OnSessionDataLoadedEvent(SessionDataLoadedEvent e)
        {
            UpdateCurvesData();
        }

        private void UpdateCurvesData()
        {
			// The list is built fresh each time and then swapped into Curves in one Reset, so
			// bound views see a single replacement.
			var curves = new List<Curve>();
            if (SupportedCorrectedAudiogramCurves != null && SupportedCorrectedAudiogramCurves.Any())
            {
                var correctedAudiogram = provider.GetCorrectedAudiogram();

                // The iteration follows the constants' type order, and the Supported list only
                // filters it, so the list's own order has no effect.
                CopyableExtensions.ForEach( // the ForEach the project holds (289)
                    AudiogramSupport.AudiologicalConstants.CorrectedAudiogramTypes,
                    type =>
                    {
                        // A type is added only if it is supported, the side has data, and its
                        // point list is non-empty; empty types produce no curve.
                        if (SupportedCorrectedAudiogramCurves.Contains(type) &&
                            correctedAudiogram[Side] != null &&
                            correctedAudiogram[Side][type].Any())
                        {
                            // Corrected curves always pass false for markers, whatever the
                            // display-points preference says.
                            curves.Add(CreateCurve(type.ToString(), correctedAudiogram[Side][type], false));
						}
                    });
            }

            if (SupportedAudiogramCurves != null && SupportedAudiogramCurves.Any())
            {
                var audiogramSet = provider.GetSessionAudiogram();

                CopyableExtensions.ForEach( // the ForEach the project holds (289)
                    AudiogramSupport.AudiologicalConstants.AudiogramTypes,
                    type =>
                    {
                        if (SupportedAudiogramCurves.Contains(type) &&
                            audiogramSet.Audiograms[Side] != null &&
                            audiogramSet.Audiograms[Side][type].Any())
                        {
                            curves.Add(CreateCurve(
                                type.ToString(),
                                audiogramSet.Audiograms[Side][type],
                                audiogramGraphConfig.Value.DisplayAudiogramPoints(type)));
                        }
                    });
            }

            // Rulers are appended before sorting, so they are ordered by CurveType and Label along
            // with the audiogram curves.
            AddRulers(curves);
            // The key selectors sort by CurveType, then by Label, under this graph's sorting
            // context.
            Curves.Reset(sortingService.Value.Sort<Curve>(CurvesSortingContext, curves, curve => curve.CurveType, curve => curve.Label));
            // Rulers count toward Curves, so with any rulers configured ShowNoData stays false
            // even when no audiogram data exists.
            ShowNoData = Curves.Count == 0;
        }

        private void AddRulers(List<Curve> curves)
        {
            if (YAxisRulers != null)
            {
                var yformat = "String.Common.YAxisGridRuler.Format(Level)".GetString();
                // Each Y ruler becomes a one-point curve with NaN as X. For example, ruler 40
                // gives point (NaN, 40), labelled by formatting the localized Y format with 40.
                curves.AddRange(YAxisRulers.Select(ruler => new List<GraphPoint> { new GraphPoint(double.NaN, ruler) })
                    .Select(
                        ypoints =>
                            new Curve(
                                ypoints,
                                point => string.Format(CultureInfo.InvariantCulture, yformat, point.Y))
                            {
                                CurveType = "GraphRuler",
                                Side = Side
                            }));
            }

            // X rulers work the same way with NaN as Y. For example, ruler 1000 gives point (1000,
            // NaN), labelled through the frequency format string.
            if (XAxisRulers != null)
            {
                var xformat = "String.Common.XAxisGridRuler.Format(Frequency)".GetString();
                curves.AddRange(XAxisRulers.Select(ruler => new List<GraphPoint> { new GraphPoint(ruler, double.NaN) })
                    .Select(
                        xpoints =>
                            new Curve(
                                xpoints,
                                point => string.Format(CultureInfo.InvariantCulture, xformat, point.X))
                            {
                                CurveType = "GraphRuler",
                                Side = Side
                            }));
            }
        }

        private void UpdateAspectRatio()
        {
            AspectRatio = AspectRatioProvider.AspectRatio(XAxis.AxisType, "Audiogram");
        }

        private void UpdateAxesData()
        {
            // The reduced range is 125–8000 Hz with a 125 dB top. The full range is 100–10000 Hz
            // with a 145 dB top. The bottom is -15 dB in both cases.
            if (ReduceAxisRanges)
            {
                XAxis.Maximum = 8000;
                XAxis.Minimum = 125;
                YAxis.Maximum = 125;
            }
            else
            {
                XAxis.Maximum = 10000;
                XAxis.Minimum = 100;
                YAxis.Maximum = 145;
            }
            YAxis.Minimum = -15;
            // Axis labels are set only when ShowAxes is true. Turning axes off after a label was
            // set leaves the old label key in place, with ShowAxis false.
            if (ShowAxes)
            {
                XAxis.LabelKey = "String.Common.Graph.Axis.Hz";
            }
            XAxis.AxisType = AxisType.Frequency;
            XAxis.LabelKeyFormatString = "String.Common.Frequency.{0}";
            XAxis.ShowAxis = ShowAxes;

            // The major step comes from the scale-lines preference, which is why a change to that
            // preference path reruns this whole method.
            YAxis.MajorStep = audiogramPreferenceSupport.Value.GetAudiogramScaleLines();
            if (ShowAxes)
            {
                YAxis.LabelStep = 20;
                YAxis.LabelMinimum = 0;
                YAxis.LabelKey = "String.Common.Decibel.Hl";
            }
            YAxis.AxisType = AxisType.SensationLevel;
            YAxis.ShowAxis = ShowAxes;
        }

        private Curve CreateCurve(string curveType, IEnumerable<AudiogramSupport.AudiogramPoint> audiogram, bool displayMarker = true)
        {
            // Only these eight names are accepted; any other curve type throws before any points
            // are built.
            if (!(string.Equals(curveType, "Ac") ||
                  string.Equals(curveType, "Bc") ||
                  string.Equals(curveType, "Ucl") ||
                  string.Equals(curveType, "InSitu") ||
                  string.Equals(curveType, "AcCorrected") ||
                  string.Equals(curveType, "BcCorrected") ||
                  string.Equals(curveType, "UclCorrected") ||
                  string.Equals(curveType
                      , "InSituCorrected")))
            {
                throw new ArgumentOutOfRangeException(nameof(curveType),
                    string.Format(CultureInfo.InvariantCulture,
                        "Curve type must be either 'Ac', 'Bc', 'Ucl', 'InSitu', 'AcCorrected', 'BcCorrected', 'UclCorrected' or 'InSituCorrected'"));
            }

            var points = new List<GraphPoint>();

            // Points keep the audiogram's enumeration order; frequency becomes X and the level
            // becomes Y.
            foreach (var audiogramValues in audiogram)
            {
                var point = new GraphPoint(audiogramValues.Frequency, audiogramValues.Value);

                // The marker name is copied only when a measurement tag exists, so untagged points
                // keep the GraphPoint default.
                if (audiogramValues.MeasurementPointTag != null)
                {
                    point.MarkerName = audiogramValues.MeasurementPointTag;
                }
                
                points.Add(point);
            }

            // The tooltip resolver depends on whether this instance is flagged as the audiometric
            // audiogram graph. Both resolvers are also told whether the BC audiogram is in use.
            var toolTip = IsAudiometricAudiogramGraph ? ToolTipResolver.ResolveAudiogramToolTipForAudiogramTool(curveType, provider.IsBCAudiogramUsed()) : ToolTipResolver.ResolveAudiogramToolTip(curveType, provider.IsBCAudiogramUsed());
            return new AudiogramCurve(points, toolTip)
            {
                CurveType = curveType,
                LabelKey = $"String.Common.AudiogramType.{curveType}",
                DisplayMarkers = displayMarker,
                Side = Side,
                IsExcluded = this.IsCurveExcluded(curveType)
            };
        }

        private void OnPreferenceChanged(PreferenceChangedEvent theEvent)
        {
            // The two paths are checked independently, so a path matching both would rebuild
            // curves and axes; any other path is ignored.
            if (theEvent.Path.Equals(GraphPreferencePaths.DisplayCurvePointsPath))
            {
                UpdateCurvesData();
            }
            
            if (theEvent.Path.Equals(GraphPreferencePaths.AudiogramScaleLinesPath))
            {
                UpdateAxesData();    
            }
        }

        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            UpdateAspectRatio();
        }

        private void OnBcInclusionChanged(BcInclusionChangedEvent e)
        {
            // Like the requery handler, this ignores BC inclusion changes from other fitting
            // sessions.
            if (e.FittingSessionId == ActiveFittingSessionId)
            {
                UpdateCurvesData();
            }
        }

        private bool IsCurveExcluded(string curveType)
        {
            // Only the exact name "Bc" can be excluded, so "BcCorrected" curves are never marked
            // excluded even when BC is not used.
            return string.Equals(curveType, "Bc")
                    && !provider.IsBCAudiogramUsed();
        }

    }
}
