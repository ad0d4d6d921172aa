/*
 * Shows one side's fitting graph. It resolves a fitting session, builds a graph configuration,
 * picks the active program and its rationale, asks a factory for curve data providers and hands
 * them to a curves processor. The processor's CurvesProcessed event pushes the finished curves
 * into the bound Curves collection and refreshes the axes, title, aspect ratio and signal type
 * label. Most event-broker handlers drop events for another session, side or graph, or that arrive
 * after cleanup. The rest trigger either a full rebuild through UpdateGraphData or a partial
 * refresh through the processor. Initialize creates the Curves collection, axes and session id
 * that these handlers rely on, and CleanupAfterClosing sets IsCleaned and disposes the processor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
// using Galmeria.Phoenix.Application.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.BusinessLogic.ResponseManager;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using CommonFittingGraph = Galmeria.Phoenix.CommonUI.Support.FittingGraph;
using Galmeria.Phoenix.GenieViews.Preferences;
using CommonViews = Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.CrossCutting.Events;
using Galmeria.Phoenix.CommonUI.Support.Tinnitus;
using Galmeria.Phoenix.BusinessLogic.ProgramManager;

namespace Galmeria.Phoenix.GenieViews.FittingGraph
{
    [Export(new[] { typeof(FittingGraphViewModel) }, IsSingleton = false)]
    public class FittingGraphViewModel : PhoenixViewModelBase, ILoggable
    {
        // Owners passed to GetFirstActiveSession when no ExplicitSessionId is set; only the
        // acoustics owner is listed, and subclasses may replace the array.
        protected TemporarySessionOwner[] FriendlyTemporarySessionOwners = new[] { TemporarySessionOwner.CommonOwners.Acoustics, };
        // Sensor name used to time each OnResponseChanged call.
        private const string ResponseChangedPerformanceSensorName = "UIPerformance:OnResponseChanged";
        // Optional import that may be null, which is why Logging uses a null-conditional access.
        private readonly Lazy<ILogging<FittingGraphViewModel>> logging;
        // Set by UpdateProgram to the configuration's program, or to the session's active program
        // for the system base program or when there is no configuration. Used to filter changed
        // responses and to query the microphone muted state.
        private ProgramSlot activeSlot;
        private readonly Lazy<ISortingService> sortingService;
        private readonly Lazy<IProgramManager> programManagerService;
        private readonly Lazy<ITinnitusSupport> tinnitusSupport;
        private readonly Lazy<IProgramInfoProvider> programInfoProvider;

        // Copied from the graph configuration in UpdateSignalType; until then it is null and
        // SignalTypeLabel yields an empty string.
        private Func<SignalType, string> signalTypeLabelResolver;
        // Created once; its XAxis and YAxis objects are handed to the view in Initialize, so every
        // UpdateAxisData call changes what is bound.
        private readonly AxisData axisData;

        // When set, it overrides the temporary session lookup. It is read in Initialize and again
        // at every temporary session start or end.
        public string ExplicitSessionId { get; set; }
        public UIDataItem GraphTitle { get; } = new UIDataItem();

        // Replaced only when CanGetGraphData is true in UpdateGraphData. Otherwise the previous
        // array stays and is still used by the refresh, add and remove handlers; it is null before
        // the first successful update.
        protected ICurveDataProvider[] CurveDataProviders { get; set; }

        protected Lazy<IFittingCurveDataProviderFactory> CurveDataProviderFactory { get; set; }
        protected string FittingSessionId { get; set; }
        protected GraphConfiguration GraphConfiguration { get; set; }
        // Reset and re-resolved by UpdateProgram and passed to the provider factory, so
        // UpdateProgram has to run before UpdateGraphData.
        protected Rationale Rationale { get; set; }
        protected Lazy<IResponseManager> ResponseManager { get; }
        protected Lazy<ITemporarySessionManager> TemporarySessionManager { get; }
        protected Lazy<ISelectionSupport> SelectionSupport { get; }
        protected Lazy<ICurvesProcessor> CurvesProcessor { get; }
        protected string Locale { get; set; }
        // Set first in CleanupAfterClosing; most handlers return early once it is true.
        protected bool IsCleaned { get; set; }

        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public FittingGraphViewModel(
            Lazy<ISortingService> sortingService,
            Lazy<IProgramManager> programManagerService,
            Lazy<IResponseManager> responseManager,
            Lazy<IFittingCurveDataProviderFactory> curveDataProviderFactory,
            Lazy<ITemporarySessionManager> temporarySessionManager,
            Lazy<ITinnitusSupport> tinnitusSupport,
            IViewModelSupport viewModelSupport,
            Lazy<ISelectionSupport> selectionSupport,
            Lazy<IProgramInfoProvider> programInfoProvider,
            ICurvesProcessorFactory curvesProcessorFactory,
            AxisData.Factory axisDataFactory,
            HasInstrumentStrategy.Factory hasInstrumentStrategyFactory,
            [Instance(IsOptional = true)]Lazy<ILogging<FittingGraphViewModel>> logging = null) : base(viewModelSupport)
        {
            this.logging = logging;
            this.sortingService = sortingService;
            this.programManagerService = programManagerService;
            ResponseManager = responseManager;
            this.CurveDataProviderFactory = curveDataProviderFactory;
            TemporarySessionManager = temporarySessionManager;
            this.tinnitusSupport = tinnitusSupport;
            SelectionSupport = selectionSupport;
            this.programInfoProvider = programInfoProvider;
            // The axis data is created here rather than in Initialize, so one instance lives for
            // the whole view model.
            this.axisData = axisDataFactory.Invoke();

            // Default strategy behind CanGetGraphData; the public setter lets a caller replace it.
            CanGetGraphDataStrategy = hasInstrumentStrategyFactory.Invoke();
            GraphStyleId = "AudiologicalGraph";

            // Lazy so that IsForPrinting, set after construction, is read only when Value is first
            // used; the processor built then is kept.
            this.CurvesProcessor = new Lazy<ICurvesProcessor>(() => curvesProcessorFactory.Create(this.IsForPrinting));
        }

        #region Bindable Properties

        public bool ShowReserveGain
        {
            get { return GetBackingValue<bool>();}
            set { SetBackingValue(value); }
        }

        public bool Show10kHzLabel
        {
            get { return GetBackingValue<bool>(); }
            set
            {
                // Skips an unchanged value so the axis is not rebuilt needlessly.
                if (value != Show10kHzLabel)
                {
                    SetBackingValue(value);
                    Update10kHzLabelVisibility(value);
                }
            }
        }

        // Switches the x-axis label maximum: true gives 10000, false gives 8000. It then
        // re-applies the axis data with the current configuration. XAxis is assigned in
        // Initialize, and the cast requires it to be a SerializableGraphAxisData.
        private void Update10kHzLabelVisibility(bool shouldShow)
        {
            ((SerializableGraphAxisData)XAxis).LabelMaximum = shouldShow ?
                10000 :
                8000;

            this.axisData.UpdateAxisData(this.GraphConfiguration);
        }

        public string GraphStyleId
        {
            get { return GetBackingValue<string>(); }
            set { SetBackingValue(value); }
        }

        public string Header
        {
            get { return GetBackingValue<string>(); }
            protected set { SetBackingValue(value); }
        }

        public bool ShowHeader
        {
            get { return GetBackingValue<bool>(); }
            set { SetBackingValue(value); }
        }

        // The setter detaches the handler from the old provider before attaching it to the new
        // one. Swapping providers, or setting the same one twice, leaves exactly one subscription.
        public IGraphHeaderProvider HeaderProvider
        {
            get { return GetBackingValue<IGraphHeaderProvider>(); }
            set
            {
                var currentValue = HeaderProvider;
                if (currentValue != null)
                {
                    currentValue.HeaderUpdateSuggested -= OnHeaderUpdateSuggested;
                }

                SetBackingValue(value);

                if (value != null)
                {
                    value.HeaderUpdateSuggested += OnHeaderUpdateSuggested;
                }
            }
        }

        // Same detach-then-attach pattern as HeaderProvider, so aspect ratio changes come only
        // from the current provider.
        public IAspectRatioProvider AspectRatioProvider
        {
            get { return GetBackingValue<IAspectRatioProvider>(); }
            set
            {
                var currentValue = AspectRatioProvider;
                if (currentValue != null)
                {
                    currentValue.AspectRatioChanged -= OnAspectRatioChanged;
                }

                SetBackingValue(value);
                
                if (value != null)
                {
                    value.AspectRatioChanged += OnAspectRatioChanged;
                }
            } 
        }

        public ICanGetGraphDataStrategy CanGetGraphDataStrategy
        {
            get { return GetBackingValue<ICanGetGraphDataStrategy>(); }
            set { SetBackingValue(value); }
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

        public bool IsYAxisInverted
        {
            get { return GetBackingValue<bool>(); }
            private set { SetBackingValue(value); }
        }

        public string AspectRatio
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        public UICollection<Curve> Curves
        {
            get { return GetBackingValue<UICollection<Curve>>(); }
            private set { SetBackingValue(value); }
        }

        // Computed on each read; UpdateSignalType raises the change notification after the
        // resolver is replaced.
        [LanguageChangeAware]
        public string SignalTypeLabel => signalTypeLabelResolver != null
            ? signalTypeLabelResolver(GraphConfiguration.SignalType)
            : string.Empty;

        public bool ShowSignalTypeLabel
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }
        
        public bool ShowMicrophoneMutedIndicator
        {
            get => GetBackingValue<bool>();
            private set => SetBackingValue(value);
        }

        public ICommand HelpCommand { get; private set; }

        public StrictSide Side { get; set; }
        public bool UnifyHorizontalMargins { get; set; }
        public IGraphConfigurationFactory GraphConfigurationFactory { get; set; }

        #endregion Bindable Properties

        public string SideName => Side.ToString();
        public string ReserveGainViewName => $"ReserveGain{Side}View";
        public string YAxisPlacement => Side.Flip().ToString();
        public ICommand MagnifyCommand { get; private set; }
        public GraphName GraphName { get; set; }

        public bool IsForPrinting { get; set; }

        public bool ShowTitle
        {
            get => GetBackingValue<bool>();
            set => SetBackingValue(value);
        }

        public bool IsTitleVisible => ShowTitle || IsForPrinting;

        // Use separate styles for printing graphs, e.g. to have consistent fonts in Audiogram and Extvoice Graph Viewer, and for fitting graphs.
        public string XAxisStyleName => "Style.AxisBase.Horizontal.FittingGraph" + (IsForPrinting ? ".ForPrint" : string.Empty);
        // Built from placement, inversion and print mode; for placement P, inverted and printing,
        // it yields Style.AxisBase.Vertical.P.Inverted.ForPrint. UpdateUi raises change
        // notifications for both style names since they are computed.
        public string YAxisStyleName => "Style.AxisBase.Vertical." + YAxisPlacement + (IsYAxisInverted ? ".Inverted" : string.Empty) + (IsForPrinting ? ".ForPrint" : string.Empty);

        // Set only by OnEvokerUpdateSuggestedEvent, together with header, content and visibility.
        public Severity EvokerSeverity
        {
            get => GetBackingValue<Severity>();
            set => SetBackingValue(value);
        }

        public string EvokerHeader
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        public string EvokerContent
        {
            get => GetBackingValue<string>();
            set => SetBackingValue(value);
        }

        // Collapsed in Initialize until an event targets this graph.
        public Visibility EvokerVisibility
        {
            get => GetBackingValue<Visibility>();
            set => SetBackingValue(value);
        }
        #region Implementation of PhoenixViewModelBase

        public override void Initialize(object state, string locale)
        {
            // Base initialization runs first, before any state of this class is set up.
            base.Initialize(state, locale);
            Locale = locale;
            // A fresh collection on each Initialize; OnCurvesProcessed later resets or trims it.
            Curves = new UICollection<Curve>();
            // The bound axes are the axis data's own objects, so later UpdateAxisData calls reach
            // the view without reassigning these properties.
            XAxis = axisData.XAxis;
            XAxis.Locale = locale;
            YAxis = axisData.YAxis;
            YAxis.Locale = locale;
            // The session must be known before the header, program and curve providers are
            // resolved below.
            FittingSessionId = GetFittingSession();
            // Providers are initialized before UpdateHeader asks the header provider for text.
            AspectRatioProvider?.Initialize();
            HeaderProvider?.Initialize();
            UpdateHeader();
            // Curves are built before UpdateUi so that the axes, program, title, aspect ratio and
            // signal type all read the GraphConfiguration that UpdateGraphData just created.
            // UpdateUi dereferences that configuration without a null check.
            // The program is resolved first so that the curve providers get its Rationale.
            GraphConfiguration = GraphConfigurationFactory.Create(Locale);
            UpdateProgram();
            UpdateGraphData();
            UpdateUi();
            // The indicator needs configuration support, an instrument on this side and a muted
            // microphone for the active slot in this session. It is recomputed only here and on
            // mute events.
            ShowMicrophoneMutedIndicator = GraphConfiguration.IsMicrophoneMutedIndicatorSupported
                && SelectionSupport.Value.HasInstrument(Side) 
                && tinnitusSupport.Value.IsMicrophoneMuted(FittingSessionId, activeSlot);
            EvokerVisibility = Visibility.Collapsed;
        }

        // The explicit id wins; otherwise the first active temporary session owned by one of the
        // friendly owners is used.
        protected virtual string GetFittingSession() => ExplicitSessionId ?? TemporarySessionManager.Value.GetFirstActiveSession(FriendlyTemporarySessionOwners);

        public override void CleanupAfterClosing()
        {
            // Set before base cleanup so events arriving during or after teardown return early.
            IsCleaned = true;

            base.CleanupAfterClosing();

            // Disposes the processor; the lazy holder keeps the disposed instance.
            this.CurvesProcessor.Value.Dispose();

            // Providers are uninitialized after the processor is gone, mirroring their Initialize
            // calls.
            HeaderProvider?.Uninitialize();
            AspectRatioProvider?.Uninitialize();
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            // MagnifyCommand stays null unless GraphName was set before commands are added.
            if (GraphName != null)
            {
                MagnifyCommand = GetCommand(GraphName.OpenFloatingGraphCommandId);
            }

            HelpCommand = new UICommand(this.OpenHelp) { LabelKey = "String.Common.Command.Help.Graph.Label" };
        }

        /// <inheritdoc />
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            this.SubscribeToEvent<ResponseChangedEvent>(this.OnResponseChanged);
            this.SubscribeToEvent<PreferenceChangedEvent>(this.OnPreferenceChanged);
            this.SubscribeToEvent<GraphSelectionChangedEvent>(this.OnGraphSelectionChanged);
            this.SubscribeToEvent<TemporarySessionStartedEvent>(this.OnTemporarySessionStarted);
            this.SubscribeToEvent<TemporarySessionEndedEvent>(this.OnTemporarySessionEnded);
            this.SubscribeToEvent<UiCurvesUpdateSuggestedEvent>(this.OnUiCurvesUpdateSuggested);
            this.SubscribeToEvent<AddUiCurveToGraphRequestedEvent>(this.OnUiCurveAddSuggested);
            this.SubscribeToEvent<RemoveUiCurveFromGraphRequestedEvent>(this.OnUiCurveRemoveSuggested);
            this.SubscribeToEvent<MicrophoneMutedStateChangedEvent>(this.OnMicrophoneMutedStateChanged);
            this.SubscribeToEvent<ClientAgeChangedEvent>(this.OnClientAgeChangedEvent);
            this.SubscribeToEvent<ClientGenderChangedEvent>(this.OnClientGenderChangedEvent);

            this.SubscribeToEvent<GraphEvokerUpdateSuggestedEvent>(this.OnEvokerUpdateSuggestedEvent);

            // This subscription is the only path by which processed curves reach the Curves
            // collection.
            this.CurvesProcessor.Value.CurvesProcessed += this.OnCurvesProcessed;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            this.UnsubscribeFromEvent<ResponseChangedEvent>(this.OnResponseChanged);
            this.UnsubscribeFromEvent<PreferenceChangedEvent>(this.OnPreferenceChanged);
            this.UnsubscribeFromEvent<GraphSelectionChangedEvent>(this.OnGraphSelectionChanged);
            this.UnsubscribeFromEvent<TemporarySessionStartedEvent>(this.OnTemporarySessionStarted);
            this.UnsubscribeFromEvent<TemporarySessionEndedEvent>(this.OnTemporarySessionEnded);
            this.UnsubscribeFromEvent<UiCurvesUpdateSuggestedEvent>(this.OnUiCurvesUpdateSuggested);
            this.UnsubscribeFromEvent<AddUiCurveToGraphRequestedEvent>(this.OnUiCurveAddSuggested);
            this.UnsubscribeFromEvent<RemoveUiCurveFromGraphRequestedEvent>(this.OnUiCurveRemoveSuggested);
            this.UnsubscribeFromEvent<MicrophoneMutedStateChangedEvent>(this.OnMicrophoneMutedStateChanged);
            this.UnsubscribeFromEvent<ClientAgeChangedEvent>(this.OnClientAgeChangedEvent);
            this.UnsubscribeFromEvent<ClientGenderChangedEvent>(this.OnClientGenderChangedEvent);
            this.UnsubscribeFromEvent<GraphEvokerUpdateSuggestedEvent>(this.OnEvokerUpdateSuggestedEvent);

            // Provider handlers are removed here too, because the property setters only swap
            // subscriptions and never drop the last one.
            if (HeaderProvider != null) HeaderProvider.HeaderUpdateSuggested -= OnHeaderUpdateSuggested;
            if (AspectRatioProvider != null) AspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;
            this.CurvesProcessor.Value.CurvesProcessed -= this.OnCurvesProcessed;
        }

        /// <inheritdoc />
        protected override void OnInstrumentSettingsRequerySuggested(InstrumentSettingsRequerySuggestedEvent eventData)
        {
            // Ignores requeries for other sessions and after cleanup.
            if (eventData.FittingSessionId != FittingSessionId || IsCleaned)
            {
                return;
            }

            base.OnInstrumentSettingsRequerySuggested(eventData);

            // Program first, so the providers rebuilt by UpdateGraphData receive the new
            // Rationale.
            UpdateProgram();
            UpdateGraphData();
        }

        private void OnCurvesProcessed(object sender, CurvesProcessedEventArgs e)
        {
            if (this.IsCleaned)
            {
                return;
            }

            // The axes, program, title, aspect ratio and signal type are refreshed before the
            // curves change, so they match the configuration that produced them.
            this.UpdateUi();
            // If any processed curve is new, every existing curve is cleaned up on the UI
            // synchronization context and the collection is reset to the result. For example,
            // {A,B,C} with result {A,D} is reset to {A,D}. Otherwise only the curves missing from
            // the result are cleaned up and removed, so {A,B,C} with result {A,C} loses B.
            if (e.Curves.Any(x => !this.Curves.Contains(x))) //something new was generated
            {
                this.Curves.ForEach(c => c.Cleanup(this.ViewModelSupport.ProvideUiSynchronizationContext.SynchronizationContext));  
                this.Curves.Reset(e.Curves);
                CommonViews.LoggingExtensions.PerformanceAreasLogging?.OnGraphsUpdated();
            }
            else
            {
                var removed = this.Curves.Where(x => !e.Curves.Contains(x)).ToList();
                removed.ForEach(c => c.Cleanup(this.ViewModelSupport.ProvideUiSynchronizationContext.SynchronizationContext));
                this.Curves.RemoveRange(removed);
            }
        }

        // Age changes rebuild the configuration, providers and curves for this session.
        private void OnClientAgeChangedEvent(ClientAgeChangedEvent e)
        {
            if (e.FittingSessionId != this.FittingSessionId || IsCleaned)
            {
                return;
            }

            this.UpdateGraphData();
        }

        // Same full rebuild as an age change.
        private void OnClientGenderChangedEvent(ClientGenderChangedEvent e)
        {
            if (e.FittingSessionId != this.FittingSessionId || IsCleaned)
            {
                return;
            }

            this.UpdateGraphData();
        }

        private void OnEvokerUpdateSuggestedEvent(GraphEvokerUpdateSuggestedEvent e)
        {
            // Handled only when the targets name this graph's docked or floating view; GraphName
            // must be set for this check.
            if (!e.TargetViewNames.Contains(this.GraphName.View) &&
                !e.TargetViewNames.Contains(this.GraphName.FloatingGraphView))
            {
                return;
            }
            
            // All four values unchanged means there is nothing to notify, so the handler stops
            // here.
            if(this.EvokerContent == e.EvokerContent && 
               this.EvokerHeader == e.EvokerHeader && 
               this.EvokerSeverity == e.EvokerSeverity && 
               this.EvokerVisibility == e.EvokerVisibility)
            {
                return;
            }

            this.EvokerContent = e.EvokerContent;
            this.EvokerSeverity = e.EvokerSeverity;
            this.EvokerVisibility = e.EvokerVisibility;
            this.EvokerHeader = e.EvokerHeader;
        }

        protected virtual void OnResponseChanged(ResponseChangedEvent e)
        {
            // The using block times the whole handler, early returns included.
            using (((ISensorLogging)this.Log()).CreatePerformanceSensor(ResponseChangedPerformanceSensorName, FormattableString.Invariant($"Response change on {this.Side} side")))
            {
                // Only this side's changed curves are considered; the subset is computed before
                // the session check.
                var curves = GetAffectedCurves(e.ChangedCurves);
                if (e.FittingSessionId != this.FittingSessionId || IsCleaned)
                {
                    return;
                }

                if (curves == null || curves.Length == 0)
                {
                    return;
                }

                // Keeps curves with no program list, or whose list contains the active slot or the
                // system base program. With active slot P2, a curve listing only P3 is dropped,
                // while one with an empty list is kept. Curve types go to the processor as
                // strings.
                var curveTypes = curves
                    .Where(c => c.Programs.IsNullOrEmpty()
                        || c.Programs.Contains(this.activeSlot)
                        || c.Programs.Contains(ProgramSlot.SystemBaseProgram))
                    .Select(curve => curve.CurveType.ToString())
                    .ToArray();

                // Only these types are recomputed with the current providers and configuration;
                // results come back through CurvesProcessed.
                this.CurvesProcessor.Value.RefreshCurves(curveTypes, this.CurveDataProviders, this.GraphConfiguration);
            }
        }

        protected virtual ChangedResponseCurve[] GetAffectedCurves(Sideable<ChangedResponseCurve[]> changedCurves)
        {
            // Side is strict, so anything other than Left reads the Right list; subclasses may
            // override this.
            return this.Side == StrictSide.Left ? changedCurves.Left : changedCurves.Right;
        }

        protected virtual void OnUiCurvesUpdateSuggested(UiCurvesUpdateSuggestedEvent e)
        {
            using (((ISensorLogging)this.Log()).CreatePerformanceSensor("EventHandler", nameof(UiCurvesUpdateSuggestedEvent) + "+" + nameof(FittingGraphViewModel)))
            {
                if (e.FittingSessionId != this.FittingSessionId || IsCleaned)
                {
                    return;
                }

                if (e.CurvesToUpdate == null || e.CurvesToUpdate.Length == 0)
                {
                    return;
                }

                // A null side means the update applies to both sides.
                if (e.Side == null || e.Side == this.Side)
                {
                    this.CurvesProcessor.Value.RefreshCurves(e.CurvesToUpdate.Select(c => c.ToString()).ToArray(), CurveDataProviders, this.GraphConfiguration);
                }
            }
        }

        // Add and remove requests must match the session and the exact side (a null side is
        // rejected here), and must carry curve types. They must also carry either no graph id or
        // this graph's id.
        protected virtual bool IsValidRequestEvent(IUiCurvesModificationRequestedEvent e)
        {
            return e.FittingSessionId == FittingSessionId
                   && !IsCleaned
                   && e.Side == this.Side
                   && e.CurveTypes != null
                   && (e.GraphId == null || e.GraphId == this.GraphName.Id);
        }

        protected virtual void OnGraphSelectionChanged(GraphSelectionChangedEvent e)
        {
            if (IsCleaned)
            {
                return;
            }

            // Any graph selection change triggers a full rebuild, without filtering by session.
            this.UpdateGraphData();
        }

        protected virtual void OnPreferenceChanged(PreferenceChangedEvent e)
        {
            if (IsCleaned)
            {
                return;
            }

            // Curve point display, incidence angle and broadband resolution change the curves
            // themselves, so these paths rebuild everything.
            if (e.Path.Equals(GraphPreferencePaths.DisplayCurvePointsPath) ||
                e.Path.Equals(GraphPreferencePaths.IncidenceAnglePath) ||
                e.Path.Equals(GraphPreferencePaths.BroadbandResolutionPath))
            {
                this.UpdateGraphData();
            }

            // Scale line paths only affect the axes, so only the axis data is refreshed; other
            // paths are ignored.
            if (e.Path.Equals(GraphPreferencePaths.AudiogramScaleLinesPath) ||
                e.Path.Equals(GraphPreferencePaths.TechnicalScaleLinesPath))
            {
                this.axisData.UpdateAxisData(this.GraphConfiguration);
            }
        }

        protected void UpdateGraphData()
        {
            using (((ISensorLogging)this.Log()).CreatePerformanceSensor("FittingGraphViewModelGraphDataUpdate", null))
            {
                // A fresh configuration on each update picks up current preferences and selection.
                this.GraphConfiguration = GraphConfigurationFactory.Create(Locale);

                // When no graph data can be obtained, the processor clears its curves and the
                // previous provider array is left untouched.
                if (this.CanGetGraphData())
                {
                    // ToArray materializes the providers once, so later refresh, add and remove
                    // calls reuse the same instances.
                    this.CurveDataProviders = this.GetCurveDataProviders().ToArray();
                    this.CurvesProcessor.Value.UpdateCurves(CurveDataProviders, this.GraphConfiguration);
                }
                else
                {
                    this.CurvesProcessor.Value.ClearCurves();
                }
            }
        }

        private void UpdateUi()
        {
            // UpdateProgram runs again here so activeSlot and Rationale follow the configuration
            // that UpdateGraphData just created.
            axisData.UpdateAxisData(this.GraphConfiguration);
            UpdateProgram();
            // Only the audiological view inverts the y-axis; a null configuration gives false.
            IsYAxisInverted = this.GraphConfiguration?.GraphType == GraphType.AudiologicalView;
            RaisePropertyChanged(nameof(YAxisStyleName));
            RaisePropertyChanged(nameof(XAxisStyleName));
            UpdateGraphTitle();
            UpdateAspectRatio();
            UpdateSignalType();
        }

        protected virtual IEnumerable<ICurveDataProvider> GetCurveDataProviders()
        {
            // The providers depend on configuration, side, session, rationale and locale, so all
            // of them must be current before this call.
            return CurveDataProviderFactory.Value.Create(this.GraphConfiguration, this.Side, this.FittingSessionId, Rationale, Locale);
        }

        protected virtual void ChangeSessionId(string newSessionId)
        {
            // An unchanged session leaves everything as is. Otherwise program, curves and header
            // are refreshed in that order, so providers get the new rationale.
            if (newSessionId == FittingSessionId)
            {
                return;
            }

            FittingSessionId = newSessionId;
            UpdateProgram();
            UpdateGraphData();
            UpdateHeader();
        }

        [LanguageChangeAware]
        protected virtual void UpdateHeader()
        {
            // Header keeps its last value when headers are hidden or no provider is set.
            if (ShowHeader && HeaderProvider != null)
            {
                Header = HeaderProvider.GetHeader(FittingSessionId, Side);
            }
        }

        protected virtual bool CanGetGraphData()
        {
            // The decision is delegated to the strategy for this side.
            return CanGetGraphDataStrategy.CanGetGraphData(Side);
        }

        private void OpenHelp()
        {
            ((ICommand)GetCommand("OpenHelp"))?.Execute("Help.Graphs");
        }

        private void OnUiCurveAddSuggested(AddUiCurveToGraphRequestedEvent e)
        {
            if (!this.IsValidRequestEvent(e))
            {
                return;
            }

            // New curve types are built from the current providers and configuration.
            this.CurvesProcessor.Value.AddCurves(e.CurveTypes, this.CurveDataProviders, this.GraphConfiguration);
        }

        private void OnUiCurveRemoveSuggested(RemoveUiCurveFromGraphRequestedEvent e)
        {
            if (!this.IsValidRequestEvent(e))
            {
                return;
            }

            // Removal needs only the curve types.
            this.CurvesProcessor.Value.RemoveCurves(e.CurveTypes);
        }

        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            if (IsCleaned)
            {
                return;
            }

            UpdateAspectRatio();
        }
        private void OnMicrophoneMutedStateChanged(MicrophoneMutedStateChangedEvent e)
        {
            if (IsCleaned)
            {
                return;
            }

            // Uses the muted flag carried by the event instead of querying tinnitus support as
            // Initialize does.
            ShowMicrophoneMutedIndicator = GraphConfiguration.IsMicrophoneMutedIndicatorSupported
                && SelectionSupport.Value.HasInstrument(Side)
                && e.IsMuted;
        }

        private void UpdateGraphTitle()
        {
            // Title keys come from the current configuration and are resolved in this view model's
            // locale.
            GraphTitle.Locale = Locale;
            GraphTitle.LabelKey = GraphConfiguration.GraphTitleKey;
            GraphTitle.DescriptionKey = GraphConfiguration.GraphTitleDescriptionKey;
        }

        private void UpdateAspectRatio()
        {
            // The ratio depends on the x-axis type and the graph type name; AspectRatioProvider
            // and XAxis must both be set.
            AspectRatio = AspectRatioProvider.AspectRatio(((SerializableGraphAxisData)XAxis).AxisType, GraphConfiguration.GraphType.ToString());
        }

        private void UpdateSignalType()
        {
            // Both flag and resolver come from the configuration; the notification below is needed
            // because SignalTypeLabel is computed.
            ShowSignalTypeLabel = GraphConfiguration.ShowSignalTypeLabel;
            signalTypeLabelResolver = GraphConfiguration.SignalTypeLabelResolver;

            RaisePropertyChanged(nameof(SignalTypeLabel));
        }
        #endregion Implementation of PhoenixViewModelBase

        protected void UpdateProgram()
        {
            // Cleared first so a failed lookup leaves null rather than a stale rationale.
            this.Rationale = null;

            if (this.GraphConfiguration == null || this.GraphConfiguration.Program == ProgramSlot.SystemBaseProgram)
            {
                // System configuration is a special case. It uses the locally active program instead.
                activeSlot = programManagerService.Value.GetActiveProgram(this.FittingSessionId);
            }
            else
            {
                activeSlot = this.GraphConfiguration.Program;
            }

            // The rationale is looked up only when graph data can be obtained for this side.
            if (this.CanGetGraphData())
            {
                Sideable<InstrumentPrograms> instrumentPrograms = programManagerService.Value.GetCurrentConfiguration(FittingSessionId);

                var programIndex = activeSlot.ToProgramIndex();

                var programData = instrumentPrograms.Value(Side);

                // An index that is negative or beyond the side's programs leaves Rationale null;
                // for example, index 3 with two programs.
                if (programIndex >= 0 && programData.Programs.Length > programIndex)
                {
                    // Falls back to the base program's rationale when the selected program has
                    // none.
                    this.Rationale = programData.Programs[programIndex].RationaleValue ?? programData.Programs[this.programInfoProvider.Value.BaseProgram.ToProgramIndex()].RationaleValue;    
                }
            }
        }

        private void OnTemporarySessionEnded(TemporarySessionEndedEvent e)
        {
            if (IsCleaned)
            {
                return;
            }

            // Both ending and starting a temporary session re-resolve the session id;
            // ChangeSessionId ignores an unchanged id.
            UpdateSessionId();
        }

        private void OnTemporarySessionStarted(TemporarySessionStartedEvent e)
        {
            if (IsCleaned)
            {
                return;
            }

            UpdateSessionId();
        }

        private void UpdateSessionId()
        {
            var sessionId = GetFittingSession();
            ChangeSessionId(sessionId);
        }

        private void OnHeaderUpdateSuggested(object sender, EventArgs e)
        {
            if (IsCleaned)
            {
                return;
            }

            // The header provider signals that its text changed; the header is re-read unless the
            // view model is cleaned up.
            UpdateHeader();
        }
    }
}
