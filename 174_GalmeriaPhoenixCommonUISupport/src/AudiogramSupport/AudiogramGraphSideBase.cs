/*
 * Base view model for one side's audiogram drawn as a graph. It fixes the axes to a logarithmic
 * frequency scale from 100 to 10000 and a linear level scale from −15 to 125, and keeps the aspect
 * ratio in step with its provider. It also turns graph clicks and context commands into edits of
 * the selected audiogram. Data comes in through UpdateData, which refreshes the inherited
 * AudiogramSet and then has the subclass rebuild Curves through UpdateCurve and CreateCurve. Edits
 * go out through ClickedPoint: a click stores the clamped data point, and each later command snaps
 * its X to the nearest standard frequency before changing the audiogram.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Galmeria.Phoenix;
using Galmeria.Phoenix.CommonUI;

namespace Galmeria.Phoenix.CommonUI.Support.AudiogramSupport
{
    public abstract class AudiogramGraphSideBase : AudiogramSideBase
    {
        /// <summary>
        /// Clicks are clamped to this level range, which sits 5 inside the Y axis range of −15 to
        /// 125, so a click in the axis margin still lands on a storable level.
        /// </summary>
        private const double MaxDataPointY = 120;
        private const double MinDataPointY = -10;

        public abstract IEnumerable<AudiogramType> AudiogramTypes { get; }

        /// <summary>
        /// The axis objects and the curve collection are created once here; later updates change
        /// XAxis and YAxis in place and add to Curves, and the private setters keep them from being
        /// replaced from outside.
        /// </summary>
        protected AudiogramGraphSideBase(StrictSide strictSide, AudiogramSourceBase audiogramSource)
            : base(strictSide, audiogramSource)
        {
            XAxis = new GraphAxisData();
            YAxis = new GraphAxisData();
            Curves = new UICollection<Curve>();
        }

        /// <summary>
        /// Must be assigned before Initialize, which calls into it without a null check.
        /// </summary>
        public IAspectRatioProvider AspectRatioProvider { get; set; }

        public GraphAxisData XAxis
        {
            get { return GetBackingValue<GraphAxisData>("XAxis"); }
            private set { SetBackingValue(value, "XAxis"); }
        }

        public GraphAxisData YAxis
        {
            get { return GetBackingValue<GraphAxisData>("YAxis"); }
            private set { SetBackingValue(value, "YAxis"); }
        }

        public string AspectRatio
        {
            get { return GetBackingValue<string>("AspectRatio"); }
            private set { SetBackingValue(value, "AspectRatio"); }
        }

        public UICollection<Curve> Curves
        {
            get { return GetBackingValue<UICollection<Curve>>("Curves"); }
            private set { SetBackingValue(value, "Curves"); }
        }

        /// <summary>
        /// Last clamped click position in data coordinates, set by GraphClickCommand and read by
        /// the other commands to choose the frequency they act on; it keeps its value between
        /// clicks.
        /// </summary>
        public Point ClickedPoint { get; set; }

        public ICommand SetNoResponseMeasurementPointTagCommand { get; private set; }
        public ICommand SetUnmeasurableMeasurementPointTagCommand { get; private set; }
        public ICommand RemoveMeasurementPointTagCommand { get; private set; }
        public ICommand ClearValueCommand { get; private set; }
        public ICommand GraphClickCommand { get; private set; }

        /// <summary>
        /// Axes are filled before UpdateAspectRatio because the ratio is looked up by
        /// XAxis.AxisType, and commands are created here. AudiogramSet is not loaded here; it is
        /// loaded in UpdateData, which must run before any command touches the audiogram.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            AspectRatioProvider.Initialize();
            AspectRatioProvider.AspectRatioChanged += OnAspectRatioChanged;

            AddCommands();
            UpdateAxesData();
            UpdateAspectRatio();
        }

        /// <summary>
        /// Detaches the handler so the provider no longer calls back into this instance; the
        /// commands stay in place.
        /// </summary>
        public override void Uninitialize()
        {
            base.Uninitialize();

            AspectRatioProvider.Uninitialize();
            AspectRatioProvider.AspectRatioChanged -= OnAspectRatioChanged;
        }

        /// <summary>
        /// The base call refreshes AudiogramSet first, so the subclass rebuilds curves from current
        /// data.
        /// </summary>
        public override void UpdateData()
        {
            base.UpdateData();

            UpdateGraphData();
        }

        /// <summary>
        /// Virtual so subclasses can set other ranges; X labels come from resource keys formed by
        /// inserting each tick value into LabelKeyFormatString.
        /// </summary>
        public virtual void UpdateAxesData()
        {
            XAxis.Maximum = 10000;
            XAxis.Minimum = 100;
            XAxis.AxisType = AxisType.Logarithmic;
            XAxis.LabelKeyFormatString = "String.Common.Frequency.{0}";

            YAxis.Maximum = 125;
            YAxis.Minimum = -15;
            YAxis.LabelStep = 20;
            YAxis.LabelMinimum = 0;
            YAxis.AxisType = AxisType.Linear;
        }

        /// <summary>
        /// Picks the entry of AudiologicalConstants.Frequencies with the smallest absolute
        /// difference; OrderBy is stable, so on a tie the entry listed first wins. For example, if
        /// the list held 500 and 1000, 740 would map to 500 (240 against 260). First throws if the
        /// list is empty.
        /// </summary>
        protected double FindNearestFrequency(double frequency)
        {
            return AudiologicalConstants.Frequencies
                .Select(f => new { Value = f, Difference = Math.Abs(f - frequency) })
                .OrderBy(p => p.Difference)
                .First()
                .Value;
        }

        /// <summary>
        /// Copies each audiogram point into a graph point, carrying a non-null tag over as the
        /// marker name, and appends the curve the subclass builds. Curves is never cleared here, so
        /// each call adds one more curve; any curve type other than Ac, Bc or Ucl throws before
        /// anything is added.
        /// </summary>
        protected void UpdateCurve(string curveType, IEnumerable<AudiogramPoint> audiogram, bool displayCurvePoints)
        {
            if (!string.Equals(curveType, "Ac") && !string.Equals(curveType, "Bc") && !string.Equals(curveType, "Ucl"))
            {
                throw new ArgumentOutOfRangeException("curveType", String.Format(CultureInfo.InvariantCulture, "Curve type must be either 'Ac', 'Bc' or 'Ucl'"));
            }

            var curvePoints = new List<GraphPoint>();
            foreach (var point in audiogram)
            {
                var graphPoint = new GraphPoint(point.Frequency, point.Value);
                if (point.MeasurementPointTag != null)
                {
                    graphPoint.MarkerName = point.MeasurementPointTag;
                }
                curvePoints.Add(graphPoint);
            }

            Curves.Add(CreateCurve(curvePoints, curveType, displayCurvePoints));
        }

        protected abstract void UpdateGraphData();

        protected abstract Curve CreateCurve(List<GraphPoint> graphPoints, string curveType, bool displayCurvePoints);

        /// <summary>
        /// Subclass check against one tag; the CanExecute methods below combine calls so a command
        /// is disabled when the check fails for either the unmasked or the masked form.
        /// </summary>
        protected abstract bool IsMeasurementPointTagDifferentThan(string tag);

        private void OnAspectRatioChanged(object sender, EventArgs e)
        {
            UpdateAspectRatio();
        }

        private void AddCommands()
        {
            SetNoResponseMeasurementPointTagCommand = new RelayCommand(ExecuteSetNoResponseMeasurementPointTag, CanExecuteSetNoResponseMeasurementPointTag);
            SetUnmeasurableMeasurementPointTagCommand = new RelayCommand(ExecuteSetUnmeasurableMeasurementPointTag, CanExecuteSetUnmeasurableMeasurementPointTag);
            RemoveMeasurementPointTagCommand = new RelayCommand(ExecuteRemoveMeasurementPointTag, CanExecuteRemoveMeasurementPointTag);
            ClearValueCommand = new RelayCommand(ExecuteClearValue, CanExecuteClearValue);
            GraphClickCommand = new RelayCommand<GraphMouseButtonEventArgs>(ExecuteGraphClick);
        }

        private void UpdateAspectRatio()
        {
            AspectRatio = AspectRatioProvider.AspectRatio(XAxis.AxisType, "Audiogram");
        }

        private bool CanExecuteSetNoResponseMeasurementPointTag()
        {
            return IsMeasurementPointTagDifferentThan("UnmaskedNoResponse") &&
                   IsMeasurementPointTagDifferentThan("MaskedNoResponse");
        }

        /// <summary>
        /// Writes only the unmasked form of the tag.
        /// </summary>
        private void ExecuteSetNoResponseMeasurementPointTag()
        {
            UpdatePointMeasurementPointTag("UnmaskedNoResponse");
        }

        private bool CanExecuteSetUnmeasurableMeasurementPointTag()
        {
            return IsMeasurementPointTagDifferentThan("UnmaskedUnmeasurable") &&
                   IsMeasurementPointTagDifferentThan("MaskedUnmeasurable");
        }

        private void ExecuteSetUnmeasurableMeasurementPointTag()
        {
            UpdatePointMeasurementPointTag("UnmaskedUnmeasurable");
        }

        /// <summary>
        /// Removing a tag means resetting it to Unmasked, so the command is disabled when the tag
        /// is already null, Unmasked or Masked.
        /// </summary>
        private bool CanExecuteRemoveMeasurementPointTag()
        {
            return IsMeasurementPointTagDifferentThan(null) &&
                   IsMeasurementPointTagDifferentThan("Unmasked") &&
                   IsMeasurementPointTagDifferentThan("Masked");
        }

        private void ExecuteRemoveMeasurementPointTag()
        {
            UpdatePointMeasurementPointTag("Unmasked");
        }

        /// <summary>
        /// Enabled only when the audiogram already has a point at the frequency nearest the last
        /// click.
        /// </summary>
        private bool CanExecuteClearValue()
        {
            return AudiogramSet[SelectedAudiogramType].ContainsPoint(FindNearestFrequency(ClickedPoint.X));
        }

        private void ExecuteClearValue()
        {
            AudiogramSet[SelectedAudiogramType].RemovePoint(FindNearestFrequency(ClickedPoint.X));
        }

        /// <summary>
        /// Every click records the clamped point for the context commands, but only a left click
        /// writes a value straight away. For example, a click at Y=123 is stored as 120, and one at
        /// Y=−12 as −10.
        /// </summary>
        private void ExecuteGraphClick(GraphMouseButtonEventArgs e)
        {
            var xValue = e.DataPoint.X;
            var yValue = e.DataPoint.Y;
            if (e.DataPoint.Y > MaxDataPointY)
            {
                yValue = MaxDataPointY;
            }
            else if (e.DataPoint.Y < MinDataPointY)
            {
                yValue = MinDataPointY;
            }
    
            ClickedPoint = new Point(xValue, yValue);
    
            if (e.MouseButtonEventArgs.ChangedButton == MouseButton.Left)
            {
                UpdatePointValue();
            }
        }

        /// <summary>
        /// Frequency snaps to the nearest standard frequency and level to a multiple of 5, then the
        /// point is updated if present or added otherwise.
        /// </summary>
        private void UpdatePointValue()
        {
            var audiogram = AudiogramSet[SelectedAudiogramType];
            var frequency = FindNearestFrequency(ClickedPoint.X);
            var value = RoundPointValue(ClickedPoint.Y);

            if (audiogram.ContainsPoint(frequency))
            {
                audiogram.UpdatePoint(frequency, value);
            }
            else
            {
                audiogram.AddPoint(frequency, value);
            }
        }

        /// <summary>
        /// Uses the UpdatePoint overload that takes a tag, so only the tag at the snapped frequency
        /// changes.
        /// </summary>
        private void UpdatePointMeasurementPointTag(string measurementPointTag)
        {
            AudiogramSet[SelectedAudiogramType].UpdatePoint(FindNearestFrequency(ClickedPoint.X), measurementPointTag);
        }
    }
}
