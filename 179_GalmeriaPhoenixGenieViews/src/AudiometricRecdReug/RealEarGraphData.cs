/*
 * Graph view model for real-ear (RECD/REUG) data. It turns each data origin's point collection
 * from the inherited DataSet into at most one Curve, keyed by the origin's name, and lays out
 * fixed frequency and decibel axes. Mouse clicks on the graph snap to the nearest standard
 * frequency and add, update or clear a point in the collection of the current DataOrigin. Both
 * edit commands are re-evaluated whenever the remote assistance state changes. The aspect ratio
 * provider is created in the constructor, started in Initialize and stopped in
 * CleanupAfterClosing, and its change event keeps AspectRatio current.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.RemoteAssistance.StateController;
using Galmeria.Phoenix.CommonUI;
using Galmeria.Phoenix.CommonUI.Preferences;
using Galmeria.Phoenix.CommonUI.Support;
using Galmeria.Phoenix.CommonUI.Support.AudiogramSupport;

namespace Galmeria.Phoenix.GenieViews.AudiometricRecdReug
{
    /// <summary>
    /// ViewModel for the Real Ear audiogram.
    /// </summary>
    public class RealEarGraphData : RealEarData
    {
        #region Fields
        private readonly Lazy<IRemoteAssistanceStatus> _remoteAssistanceStatus;
        private readonly Lazy<IEventAggregator> _eventAggregator;
        private readonly Lazy<IAudiogramPreferenceSupport> _audiogramPreferenceSupport;
        private readonly IAspectRatioProvider _aspectRatioProvider;

        /// <summary>
        /// Evaluated once in Initialize and not re-read later, so both commands use the value
        /// captured then.
        /// </summary>
        private bool _isTelririaProgrammerInRemote;
        /// <summary>
        /// Set by every graph click whatever the button, so a later ClearValue acts on the
        /// frequency nearest the last click.
        /// </summary>
        private Point _clickedPoint;
        private IUICommand _clearValueCommand;
        private IUICommand _graphClickCommand;
        #endregion

        #region Public API
        public GraphAxisData XAxis { get; private set; }
        public GraphAxisData YAxis { get; private set; }

        public string AspectRatio
        {
            get { return GetBackingValue<string>(); }
            private set { SetBackingValue(value); }
        }

        public UICollection<Curve> Curves { get; private set; }

        /// <summary>
        /// The X axis is logarithmic from 100 to 10000 Hz. The Y axis puts labels every 20 dB from
        /// -60 for REUG data and from -40 otherwise, and takes its line spacing from the audiogram
        /// preferences.
        /// </summary>
        public void UpdateAxesData()
        {
            XAxis.Maximum = 10000d;
            XAxis.Minimum = 100d;
            XAxis.LabelKey = "String.Common.Graph.Axis.Hz";
            XAxis.AxisType = AxisType.Logarithmic;
            XAxis.LabelKeyFormatString = "String.Common.Frequency.{0}";

            YAxis.MajorStep = _audiogramPreferenceSupport.Value.GetAudiogramScaleLines();
            YAxis.LabelStep = 20;
            YAxis.LabelMinimum = DataType == RealEarDataType.Reug ? -60 : -40;
            YAxis.LabelKey = "String.Common.Decibel";
            YAxis.AxisType = AxisType.Linear;
        }

        public ICommand ClearValueCommand => _clearValueCommand;
        public ICommand GraphClickCommand => _graphClickCommand;

        /// <summary>
        /// Gets serie title.
        /// </summary>
        public UIDataItem GraphTitle { get; } = new UIDataItem();
        #endregion Public API

        #region Constructor
        public RealEarGraphData(RealEarDataSet dataSet, Lazy<IRemoteAssistanceStatus> remoteAssistanceStatus, Lazy<IPreferenceManager> preferenceManager, IViewModelSupport viewModelSupport, Lazy<IAudiogramPreferenceSupport> audiogramPreferenceSupport) : base(dataSet, viewModelSupport)
        {
            _remoteAssistanceStatus = remoteAssistanceStatus;
            _eventAggregator        = viewModelSupport.EventAggregator;
            _audiogramPreferenceSupport = audiogramPreferenceSupport;

            // Built here but only started in Initialize and stopped in CleanupAfterClosing, so it
            // is active only while the entry is open.
            _aspectRatioProvider = new AudiogramAspectRatioProvider(viewModelSupport.EventAggregator, preferenceManager);

            XAxis = new GraphAxisData();
            YAxis = new GraphAxisData();
            Curves = new UICollection<Curve>();
        }
        #endregion

        #region INavigationEntry
        public override void Initialize()
        {
            base.Initialize();

            _isTelririaProgrammerInRemote = EvaluateCondition("IsTelririaProgrammerInOffsiteSession");

            // The provider is started before UpdateAspectRatio queries it.
            _aspectRatioProvider.Initialize();

            // The axes must be set before the aspect ratio is computed, because UpdateAspectRatio
            // reads XAxis.AxisType, which only UpdateAxesData assigns.
            UpdateAxesData();
            UpdateAspectRatio();
        }

        public override void CleanupAfterClosing()
        {
            base.CleanupAfterClosing();

            _aspectRatioProvider.Uninitialize();
        }
        #endregion

        #region Setup and cleanup
        protected override void SubscribeToEvents()
        {
            base.SubscribeToEvents();

            // The remote assistance state decides whether either command can run, so a state
            // change only needs to refresh the two commands.
            _eventAggregator.Value.Subscribe<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged, EventThread.UIThread);

            _aspectRatioProvider.AspectRatioChanged += OnAspectRatioChanged;
        }

        protected override void UnsubscribeFromEvents()
        {
            base.UnsubscribeFromEvents();

            _eventAggregator.Value.Unsubscribe<RemoteAssistanceStateChangedEvent>(OnRemoteAssistanceStateChanged);

            _aspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;
        }

        protected override void AddCommands()
        {
            base.AddCommands();

            _clearValueCommand = new UICommand(ExecuteClearValue, CanExecuteClearValue);
            _graphClickCommand = new UICommand<GraphMouseButtonEventArgs>(ExecuteGraphClick, CanExecuteGraphClick);
        }
        #endregion Setup and cleanup

        #region Data update
        /// <summary>
        /// A null or empty origins array means every available origin is refreshed; otherwise only
        /// the listed origins are. Each origin is handled by UpdateCurve.
        /// </summary>
        public override void UpdateData(StrictSide side, params RealEarDataOrigin[] origins)
        {
            if (origins.IsNullOrEmpty())
            {
                foreach (var origin in AvailableDataOrigins)
                {
                    UpdateCurve(origin, side);
                }
            }
            else
            {
                foreach (var origin in origins)
                {
                    UpdateCurve(origin, side);
                }
            }
        }
        #endregion

        #region Event handling
        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            UpdateAspectRatio();
        }

        private void OnRemoteAssistanceStateChanged(RemoteAssistanceStateChangedEvent e)
        {
            _clearValueCommand.Refresh();
            _graphClickCommand.Refresh();
        }
        #endregion

        #region Privates
        private void UpdateAspectRatio()
        {
            AspectRatio = _aspectRatioProvider.AspectRatio(XAxis.AxisType, "Audiogram");
        }

        /// <summary>
        /// Label keys are built from the data type and curve type. For example, data type Reug and
        /// curve type "Measured" give "String.AudiometricReug.CurveLabel.Measured". Markers are
        /// shown when the current DataOrigin has a non-zero enum value, whatever the curve type is.
        /// </summary>
        private void AddCurve(string curveType, IEnumerable<AudiologicalPoint> pointCollection, StrictSide side)
        {
            var graphPoints = pointCollection.Select(point => new GraphPoint(point.Frequency, point.Value)).ToList();
            var curveTooltip = ToolTipResolver.GetRealEarDataToolTip(DataType.ToString(), curveType);

            Curves.Add(new Curve(graphPoints, curveTooltip)
            {
                CurveType = curveType,
                LabelKey = "String.Audiometric" + DataType.ToString() + ".CurveLabel." + curveType,
                DisplayMarkers = (uint)DataOrigin > 0,
                Side = side,
            });
        }

        /// <summary>
        /// Curves are matched by CurveType equal to the origin's name, so there is at most one
        /// curve per origin. There are four cases: an existing curve with points gets its points
        /// replaced; an existing curve with no points is removed; a missing curve with points is
        /// added; a missing curve with no points is left absent. The side is only applied when a
        /// curve is first added.
        /// </summary>
        private void UpdateCurve(RealEarDataOrigin origin, StrictSide side)
        {
            Curve curveToUpdate = Curves.FirstOrDefault(c => c.CurveType == origin.ToString());
            if (curveToUpdate != null)
            {
                if (DataSet[origin].Any())
                {
                    UpdateCurve(curveToUpdate, DataSet[origin]);
                }
                else
                {
                    // Remove empty curves
                    Curves.Remove(curveToUpdate);
                    // The title description depends on which curves exist, so it is recomputed
                    // whenever a curve is removed or added, but not when only points change.
                    UpdateTitle();
                }
            }
            else
            {
                if (DataSet[origin].Any())
                {
                    AddCurve(origin.ToString(), DataSet[origin], side);
                    UpdateTitle();
                }
            }
        }

        private static void UpdateCurve(Curve curve, IEnumerable<AudiologicalPoint> pointCollection)
        {
            var graphPoints = pointCollection.Select(point => new GraphPoint(point.Frequency, point.Value)).ToList();
            // Points are reset in place on the existing curve rather than the curve being
            // replaced, so its label, tooltip and side stay as they were.
            curve.Points.Reset(graphPoints);
        }

        private void UpdateTitle()
        {
            GraphTitle.LabelKey = $"String.AudiometricRecdReug.Graph.Title.{DataType}";

            // The description switches to "predicted and measured" only while a Measured curve is
            // present.
            if (Curves.Any(c => c.CurveType == RealEarDataOrigin.Measured.ToString()))
            {
                GraphTitle.DescriptionKey = "String.AudiometricRecdReug.Graph.Title.Description.PredictedAndMeasured";
            }
            else
            {
                GraphTitle.DescriptionKey = "String.AudiometricRecdReug.Graph.Title.Description.Predicted";
            }
        }

        private bool CanExecuteClearValue()
        {
            // Clearing needs an existing point in the current origin's collection at the frequency
            // nearest the last click, and no remote assistance or offsite programmer session.
            return DataSet[DataOrigin].ContainsPoint(FindNearestFrequency(_clickedPoint.X)) && _remoteAssistanceStatus.Value.IsOff && !_isTelririaProgrammerInRemote;
        }

        private void ExecuteClearValue()
        {
            DataSet[DataOrigin].RemovePoint(FindNearestFrequency(_clickedPoint.X));
        }

        private bool CanExecuteGraphClick(GraphMouseButtonEventArgs e)
        {
            return _remoteAssistanceStatus.Value.IsOff && !_isTelririaProgrammerInRemote;
        }

        private void ExecuteGraphClick(GraphMouseButtonEventArgs e)
        {
            // The point is stored before the button is checked, so a non-left click only records
            // the position for a later clear.
            _clickedPoint = e.DataPoint;

            if (e.MouseButtonEventArgs.ChangedButton == MouseButton.Left)
            {
                UpdateRealEarData();
            }
        }

        /// <summary>
        /// If the standard frequencies included 1000 and 1500, a click at 1200 Hz gives differences
        /// of 200 and 300, so 1000 is returned.
        /// </summary>
        private static double FindNearestFrequency(double frequency)
        {
            // Find the frequencies whose difference with the clicked frequency has the smallest value and return the first of
            // them.
            return AudiologicalConstants.Frequencies
                .Select(f => new { Frequency = f, Difference = Math.Abs(f - frequency) })
                .OrderBy(p => p.Difference)
                .First().Frequency;
        }

        private void UpdateRealEarData()
        {
            AudiologicalPointCollection pointCollection = DataSet[DataOrigin];

            double frequency = FindNearestFrequency(_clickedPoint.X);
            // Math.Round uses banker's rounding by default: a click at 12.5 dB stores 12, and a
            // click at 13.5 dB stores 14.
            int value = Convert.ToInt32(Math.Round(_clickedPoint.Y));

            // Clicking a frequency that already has a point overwrites its value instead of adding
            // a duplicate.
            if (pointCollection.ContainsPoint(frequency))
            {
                pointCollection.UpdatePoint(frequency, value);
            }
            else
            {
                pointCollection.AddPoint(frequency, value);
            }
        }
        #endregion
    }
}
