namespace Galmeria.Phoenix.GenieViews.VolumeControlLogging
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Galmeria.Phoenix.Application.ApplicationCore;
    using Galmeria.Phoenix.Application.BusinessTierFacade;
    using Galmeria.Phoenix.CommonUI;
    using Galmeria.Phoenix.Composition;

    /// <summary>
    /// View model implementiong tab for presenting logging volume control data.
    /// </summary>
    [Export(typeof(VolumeControlLoggingViewModel), IsSingleton = false)]
    public class VolumeControlLoggingViewModel : PhoenixViewModelBase, IContentAware
    {
        // This is a sorting context for both axis labels and points values.
        private const string AxisLabelsSortingContext = "DataLogging.VolumeControlLogging.AxisLabels";

        private readonly Lazy<IDataLoggingManager> dataLoggingManager;
        private readonly Lazy<ISortingService> sortingService;

        /// <summary>
        /// Gets the average volume control settings for the right side.
        /// </summary>
        /// <value>The average volume control setting for the right side.</value>
        public UICollection<string> RightValues
        {
            get
            {
                return GetBackingValue<UICollection<string>>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the average volume control settings for the left side.
        /// </summary>
        /// <value>The average volume control setting for the left side.</value>
        public UICollection<string> LeftValues
        {
            get
            {
                return GetBackingValue<UICollection<string>>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the logging data curves (graphs with all values)
        /// presented above the X-axis for the right side.
        /// </summary>
        public UICollection<Curve> TopRightCurves
        {
            get
            {
                return GetBackingValue<UICollection<Curve>>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the logging data curves presented below the X-axis
        /// for the right side.
        /// </summary>
        public UICollection<Curve> BottomRightCurves
        {
            get
            {
                return GetBackingValue<UICollection<Curve>>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the logging data curves (graphs with all values)
        /// presented above the X-axis for the left side.
        /// </summary>
        public UICollection<Curve> TopLeftCurves
        {
            get
            {
                return GetBackingValue<UICollection<Curve>>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the logging data curves presented below the X-axis
        /// for the left side.
        /// </summary>
        public UICollection<Curve> BottomLeftCurves
        {
            get
            {
                return GetBackingValue<UICollection<Curve>>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the axis description for X axis above the graph.
        /// </summary>
        public GraphAxisData TopXAxis
        {
            get
            {
                return GetBackingValue<GraphAxisData>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the axis description for Y axis above the graph.
        /// </summary>
        public GraphAxisData TopYAxis
        {
            get
            {
                return GetBackingValue<GraphAxisData>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the axis description for X axis below the graph.
        /// </summary>
        public GraphAxisData BottomXAxis
        {
            get
            {
                return GetBackingValue<GraphAxisData>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Gets the axis description for Y axis below the graph.
        /// </summary>
        public GraphAxisData BottomYAxis
        {
            get
            {
                return GetBackingValue<GraphAxisData>();
            }

            private set
            {
                SetBackingValue(value);
            }
        }

        /// <summary>
        /// Each tuple's Item1 is both the key used to match logged points by Id and the suffix of
        /// the X-axis label resource key. Initialize replaces this array with the sorted order.
        /// </summary>
        private IEnumerable<Tuple<string>> axisLabels = new Tuple<string>[]
            {
                new Tuple<string>("SoftId"),
                new Tuple<string>("ModerateId"),
                new Tuple<string>("LoudId")
            };

        /// <summary>
        /// Holds one value per axis label for each side, in axis-label order. An empty sequence
        /// means the session had no volume-control data for that side.
        /// </summary>
        private readonly Sideable<IEnumerable<double>> values = new Sideable<IEnumerable<double>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumeControlLoggingViewModel"/> class.
        /// </summary>
        /// <param name="dataLoggingManager">An instance of <see cref="IDataLoggingManager"/> which will be used to interact with logging interface.</param>
        /// <param name="sortingService">An instance of <see cref="ISortingService"/> used for sorting values.</param>
        /// <param name="viewModelSupport">An instance of <see cref="IViewModelSupport"/>.</param>
        [ImportingConstructor]
        public VolumeControlLoggingViewModel(
            Lazy<IDataLoggingManager> dataLoggingManager,
            Lazy<ISortingService> sortingService,
            IViewModelSupport viewModelSupport)
            : base(viewModelSupport)
        {
            this.dataLoggingManager = dataLoggingManager;
            this.sortingService = sortingService;

            RightValues = new UICollection<string>();
            LeftValues = new UICollection<string>();

            TopRightCurves = new UICollection<Curve>();
            BottomRightCurves = new UICollection<Curve>();

            TopLeftCurves = new UICollection<Curve>();
            BottomLeftCurves = new UICollection<Curve>();

            TopXAxis = new GraphAxisData();
            TopYAxis = new GraphAxisData();
            BottomXAxis = new GraphAxisData();
            BottomYAxis = new GraphAxisData();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            // Session data is cleared before the first load so the screen starts from a fresh
            // query rather than data cached by another screen.
            dataLoggingManager.Value.ClearSessionsData();

            base.Initialize();

            // Labels are sorted with the same context as the point values in LoadData, so bar
            // positions and X-axis labels line up in the same order.
            axisLabels = sortingService.Value.Sort(
                AxisLabelsSortingContext,
                axisLabels.ToArray(),
                tuple => tuple.Item1);

            // Axes must be set up after sorting, because SetXAxisLabels copies the sorted labels
            // into the X axis.
            InitializeAxes();
            LoadData();
            UpdateData();
        }

        /// <summary>
        /// Performs operations before this view model is closed and removed from region (after closing window).
        /// </summary>
        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            // Clearing session data and publishing the ready event tells other listeners for this
            // fitting session that logging data has to be fetched again.
            dataLoggingManager.Value.ClearSessionsData();
            PublishEvent(new InstrumentLoggingDataReadyEvent
            {
                FittingSessionId = ActiveFittingSessionId
            });
        }

        /// <summary>
        /// Method for internal subscriptions to events.
        /// </summary>
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            SubscribeToEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingSelectionChanged);
            SubscribeToEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
        }

        /// <summary>
        /// Method for internal unsubscriptions to events.
        /// </summary>
        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            UnsubscribeFromEvent<DataLoggingSelectionChangedEvent>(OnDataLoggingSelectionChanged);
            UnsubscribeFromEvent<DataLoggingRequerySuggestedEvent>(OnLoggingDataRequerySuggested);
        }

        /// <summary>
        /// When overriden in derived class, gets the help Id to be shown in the help window.
        /// </summary>
        public override string HelpId
        {
            get
            {
                return "Help.70C_Fitting_DataLogging_VolumeControl";
            }
        }

        /// <summary>
        /// Gets the value indicating if this instance has content to show.
        /// </summary>
        public bool HasContentToShow
        {
            get
            {
                // The tab only has content when the data-logging manager reports the
                // volume-control tool as available for the connected instruments.
                return dataLoggingManager.Value.GetAvailableTools().Contains("VolumeControlTabId");
            }
        }

        private bool isEnabled = true;

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }

            protected set
            {
                // The event is raised only on an actual change, so setting the same value twice
                // does not notify listeners.
                if (isEnabled != value)
                {
                    isEnabled = value;
                    RaisePropertyChanged();
                    IsEnabledChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Occurs when [is enabled changed].
        /// </summary>
        public event EventHandler IsEnabledChanged;

        /// <summary>
        /// Called, when datalogging data was changed and the need to re-query exists.
        /// </summary>
        /// <param name="e">The instance containing the event data.</param>
        private void OnLoggingDataRequerySuggested(DataLoggingRequerySuggestedEvent e)
        {
            LoadData();
            UpdateData();
        }

        private void InitializeAxes()
        {
            TopXAxis.AxisType = AxisType.Category;
            TopXAxis.ShowAxis = false;

            TopYAxis.AxisType = AxisType.Decibel;
            TopYAxis.LabelKey = "String.Common.Decibel";
            TopYAxis.Minimum = 0;
            // The upper graph runs from 0 to 12 dB in 2 dB steps, but labels stop at 10, so the
            // top gridline has no label.
            TopYAxis.Maximum = 12;
            TopYAxis.MajorStep = 2;
            TopYAxis.LabelMaximum = 10;

            BottomXAxis.AxisType = AxisType.Category;
            // Each label is built from a tuple's Item1, for example "SoftId" gives
            // "String.DataLogging.VcLevel.SoftId".
            BottomXAxis.LabelKeyMemberPath = "Item1";
            BottomXAxis.LabelKeyFormatString = "String.DataLogging.VcLevel.{0}";
            SetXAxisLabels();

            BottomYAxis.AxisType = AxisType.Decibel;
            BottomYAxis.LabelKey = "String.Common.Decibel";
            // The lower graph mirrors the upper one from -12 to 0 dB, with labels starting at -10.
            // Together the two graphs form a single axis centred on zero.
            BottomYAxis.Minimum = -12;
            BottomYAxis.Maximum = 0;
            BottomYAxis.MajorStep = 2;
            BottomYAxis.LabelMinimum = -10;
        }

        /// <summary>
        /// Re-run on a language change so the X axis picks up the newly localized label strings.
        /// </summary>
        [LanguageChangeAware]
        private void SetXAxisLabels()
        {
            BottomXAxis.LabelsSource = axisLabels.ToArray();
        }

        private void LoadData()
        {
            var configuration = dataLoggingManager.Value.GetConfiguration();
            // A side with no configuration asks for session id 0.
            var sessions = dataLoggingManager.Value.GetSessions(new Sideable<int>
            {
                Left = configuration.Left?.SessionId ?? 0,
                Right = configuration.Right?.SessionId ?? 0
            });

            sessions.StrictSides().ForEach(side =>
            {
                var session = sessions.Value(side);
                var sideConfiguration = configuration.Value(side);
                // The index of the configured program slot within the session's programs picks
                // which volume-control entry is shown. It is -1 if no program matches that slot.
                var programIndex = Array.FindIndex(session.Programs, program => program.ProgramSlot == sideConfiguration.ProgramSlot);

                if (programIndex >= 0 && session.VolumeControl != null && session.VolumeControl.Any())
                {
                    var volumeControl = session.VolumeControl[programIndex];
                    var sortedAverageVolumeControlSetting = sortingService.Value.Sort(
                        AxisLabelsSortingContext,
                        volumeControl.AverageVolumeControlSetting,
                        point => point.Id);

                    // Values are produced in axis-label order. A label with no matching point
                    // becomes 0, so each side always yields exactly one value per label.
                    // SingleOrDefault throws if two points share an Id.
                    var sideValues = axisLabels.Select(
                        label => sortedAverageVolumeControlSetting.SingleOrDefault(point => point.Id == label.Item1)?.Value ?? 0);

                    values.Assign(side, sideValues);
                }
                else
                {
                    // An empty sequence, not null, so later steps draw empty curves and show no
                    // labels for this side.
                    values.Assign(side, Enumerable.Empty<double>());
                }
            });
        }

        private void UpdateData()
        {
            UpdateCurves();
            UpdateLabels();
        }

        private void UpdateCurves()
        {
            var topCurves = new Sideable<Curve>();
            var bottomCurves = new Sideable<Curve>();

            // Each value is split across two curves: positive values go to the top graph and
            // negative values to the bottom graph, with 0 on the other curve. For example, 4 gives
            // top 4 and bottom 0, and -3 gives top 0 and bottom -3.
            values.StrictSides().ForEach(side =>
            {
                topCurves.Assign(side, new Curve(values.Value(side)
                     .Select(value => new GraphPoint(0, value > 0 ? value : 0)))
                {
                    CurveType = "VolumeControlLoggingTop",
                    Side = side
                });

                bottomCurves.Assign(side, new Curve(values.Value(side)
                    .Select(value => new GraphPoint(0, value < 0 ? value : 0)))
                {
                    CurveType = "VolumeControlLoggingBottom",
                    Side = side
                });
            });

            // A side not covered by StrictSides keeps a null curve, which is still placed into
            // that side's collection.
            TopRightCurves.Reset(new[] { topCurves.Right });
            BottomRightCurves.Reset(new[] { bottomCurves.Right });

            TopLeftCurves.Reset(new[] { topCurves.Left });
            BottomLeftCurves.Reset(new[] { bottomCurves.Left });
        }

        /// <summary>
        /// Re-run on a language change because the value format string is localized.
        /// </summary>
        [LanguageChangeAware]
        private void UpdateLabels()
        {
            var format = PhoenixStringExtension.GetString("String.DataLogging.VcValue.Format(Value)");
            var labels = new Sideable<IEnumerable<string>>();
            values.StrictSides().ForEach(side =>
                labels.Assign(side, values.Value(side).Select(value => string.Format(CultureInfo.InvariantCulture, format, value))));

            // Sides that StrictSides skipped have null labels, and their value list is emptied
            // instead of keeping stale text.
            if (labels.Right != null)
            {
                RightValues.Reset(labels.Right);
            }
            else
            {
                RightValues.Clear();
            }

            if (labels.Left != null)
            {
                LeftValues.Reset(labels.Left);
            }
            else
            {
                LeftValues.Clear();
            }
        }

        /// <summary>
        /// Called when data logging selection changed.
        /// </summary>
        /// <param name="args">The instance containing the event data.</param>
        private void OnDataLoggingSelectionChanged(DataLoggingSelectionChangedEvent args)
        {
            // A changed selection can point to another session or program slot, so data is
            // reloaded rather than just redrawn.
            LoadData();
            UpdateData();
        }
    }
}
