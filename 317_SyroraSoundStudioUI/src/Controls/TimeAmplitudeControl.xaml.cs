/*
 * Draws a bar graph of an amplitude sequence over a fixed number of bins and overlays playback
 * progress on it. New data, or a change on an observable source, is reduced into the bin array by
 * peak or interpolation. A path geometry of bars is then rebuilt from that array and shared by a
 * played and a not-played drawing. `Progress` moves a clip rectangle over the played drawing, the
 * progress bar and the indicator rectangle. Subscriptions to the source's change events are added
 * when the data is set or the control loads, and removed when the data is replaced or the control
 * unloads.
 */
namespace Syrora.SoundStudio.UI.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for TimeAmplitudeControl.xaml.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification = "It really is XAML")]
    [ExcludeFromCodeCoverage]
    public partial class TimeAmplitudeControl : UserControl
    {
        /// <summary>
        /// The graph always has this many bars, however long the source data is. The geometry is 75
        /// × 4 units wide.
        /// </summary>
        private const int TimeAmplitudeBinsCount = 75;

        public static readonly DependencyProperty TimeAmplitudeDataProperty = DependencyProperty.Register(
            "TimeAmplitudeData",
            typeof(IReadOnlyList<float>),
            typeof(TimeAmplitudeControl),
            new PropertyMetadata(OnTimeAmplitudeDataChangedCallback));

        public static readonly DependencyProperty ProgressProperty = DependencyProperty.Register(
            "Progress",
            typeof(double),
            typeof(TimeAmplitudeControl),
            new PropertyMetadata(0.0, OnProgressChangedCallback));

        public static readonly DependencyProperty UseLayoutRoundingForProgressIndicatorProperty = DependencyProperty.Register(
            "UseLayoutRoundingForProgressIndicator",
            typeof(bool),
            typeof(TimeAmplitudeControl),
            new PropertyMetadata(false, OnUseLayoutRoundingForProgressIndicatorChangedCallback));

        public static readonly DependencyProperty DisplayIndicatorProperty = DependencyProperty.Register(
            "DisplayIndicator",
            typeof(bool),
            typeof(TimeAmplitudeControl),
            new PropertyMetadata(false, OnDisplayIndicatorChangedCallback));

        /// <summary>
        /// Holds one 0..1 height per bar, read by `CreateDrawingGeometry`. It is filled by
        /// `UpdateBinValue` and stays all zero, a flat graph, until data arrives.
        /// </summary>
        private readonly float[] timeAmplitudeDataInConstantBins = new float[TimeAmplitudeBinsCount];
        private IReadOnlyList<float> sourceData;

        public TimeAmplitudeControl()
        {
            this.InitializeComponent();
            this.CreateDrawingGeometry();
            // Unsubscribing on Unloaded keeps an observable data source from holding this control
            // alive; Loaded subscribes again and redraws from the current data.
            this.Unloaded += this.OnUnloaded;
            this.Loaded += this.OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding keeps the handler attached only once when Loaded fires again,
            // or after the data callback has already subscribed.
            if (this.sourceData is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged -= this.OnDataChanged;
                notifyCollectionChanged.CollectionChanged += this.OnDataChanged;
            }

            this.CalculateTimeAmplitudeDataInConstantBins();
            this.CreateDrawingGeometry();
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            if (this.sourceData is INotifyCollectionChanged notifyCollectionChanged)
            {
                notifyCollectionChanged.CollectionChanged -= this.OnDataChanged;
            }
        }

        public double Progress
        {
            get { return (double)this.GetValue(ProgressProperty); }
            set { this.SetValue(ProgressProperty, value); }
        }

        public IReadOnlyList<float> TimeAmplitudeData
        {
            get { return (IReadOnlyList<float>)this.GetValue(TimeAmplitudeDataProperty); }
            set { this.SetValue(TimeAmplitudeDataProperty, value); }
        }

        public bool DisplayIndicator
        {
            get { return (bool)this.GetValue(DisplayIndicatorProperty); }
            set { this.SetValue(DisplayIndicatorProperty, value); }
        }

        public bool UseLayoutRoundingForProgressIndicator
        {
            get { return (bool)this.GetValue(UseLayoutRoundingForProgressIndicatorProperty); }
            set { this.SetValue(UseLayoutRoundingForProgressIndicatorProperty, value); }
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // Rebuilds the bars after every size change.
            this.CreateDrawingGeometry();
        }

        private static void OnProgressChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TimeAmplitudeControl control))
             {
                 return;
             }

            var newProgress = Math.Max(0, Math.Min(1, (double)e.NewValue));
            if (newProgress > 1.0)
            {
                newProgress = 1.0;
            }
            else if (newProgress < 0.0)
            {
                newProgress = 0.0;
            }

            // Converts progress to a pixel offset on the graph. With a 300-wide image, progress
            // 0.5 gives 150. The indicator's right edge sits there, so it goes at 150 minus its
            // width, held at 0 near the start.
            var newPosition = newProgress * control.NotPlayedGraphImage.ActualWidth;
            var newIndicatorPosition = newPosition - control.ProgressIndicatorRectangle.ActualWidth;

            if (newIndicatorPosition < 0)
            {
                newIndicatorPosition = 0;
            }

            control.TimeProgressBar.Value = newProgress;
            control.ProgressIndicatorRectangle.SetValue(Canvas.LeftProperty, newIndicatorPosition);
            // The clip shows the played drawing only left of the progress position. The fixed
            // height of 100 is meant to cover the 26-unit-high graph.
            control.PlayedGraphImageClipRectangle.Rect = new Rect(0, 0, newPosition, 100);
        }

        private static void OnDisplayIndicatorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TimeAmplitudeControl control))
            {
                return;
            }

            control.ProgressIndicatorRectangle.Visibility =
                (bool)e.NewValue ? Visibility.Visible : Visibility.Hidden;
        }

        private static void OnTimeAmplitudeDataChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as TimeAmplitudeControl)?.OnTimeAmplitudePropertyChangedInternal((IReadOnlyList<float>)e.OldValue, (IReadOnlyList<float>)e.NewValue);
        }

        private static void OnUseLayoutRoundingForProgressIndicatorChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is TimeAmplitudeControl control))
             {
                 return;
             }

            control.ProgressIndicator.UseLayoutRounding = (bool)e.NewValue;
        }

        private void OnTimeAmplitudePropertyChangedInternal(IReadOnlyList<float> oldValue, IReadOnlyList<float> newValue)
        {
            if (oldValue is INotifyCollectionChanged oldData)
            {
                oldData.CollectionChanged -= this.OnDataChanged;
            }

            if (newValue is INotifyCollectionChanged newData)
            {
                newData.CollectionChanged += this.OnDataChanged;
            }

            this.sourceData = newValue;
            this.CalculateTimeAmplitudeDataInConstantBins();
            // The bins are computed on the calling thread. The geometry is built synchronously on
            // the control's dispatcher thread, so it belongs to the UI thread.
            this.Dispatcher.Invoke(this.CreateDrawingGeometry);
        }

        private void CalculateTimeAmplitudeDataInConstantBins()
        {
            for (int index = 0; index < TimeAmplitudeBinsCount; index++)
            {
                this.UpdateBinValue(index);
            }
        }

        private void OnDataChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // The added items are cast to `int` and their smallest and largest values are taken as
            // source indexes.
            var minNewDataIndex = e.NewItems.Cast<int>().Min();
            var maxNewDataIndex = e.NewItems.Cast<int>().Max();

            // Maps the changed source indexes to bin indexes and widens the range by one bin on
            // each side, since neighbouring bin spans overlap. With 150 samples and indexes
            // 20..30, the range is max(0, 10 − 1) = 9 to min(74, 15 + 1) = 16, so only bins 9..16
            // are recomputed.
            var smallestDataIndexToUpdate = (int)Math.Max(0, ((minNewDataIndex * TimeAmplitudeBinsCount) / (float)this.sourceData.Count) - 1);
            var highestDataIndexToUpdate = (int)Math.Min(TimeAmplitudeBinsCount - 1, ((maxNewDataIndex * TimeAmplitudeBinsCount) / (float)this.sourceData.Count) + 1);

            for (var indexToUpdate = smallestDataIndexToUpdate; indexToUpdate <= highestDataIndexToUpdate; indexToUpdate++)
            {
                this.UpdateBinValue(indexToUpdate);
            }

            this.Dispatcher.Invoke(this.CreateDrawingGeometry);
        }

        private void UpdateBinValue(int index)
        {
            // With no data or an empty list, every bin falls to 0 and the graph is flat.
            if (this.sourceData == null || this.sourceData.Count < 1)
            {
                this.timeAmplitudeDataInConstantBins[index] = 0;
                return;
            }

            // If sourceData has fewer elements than TimeAmplitudeBinsCount, just ... stretch it
            if (TimeAmplitudeBinsCount > this.sourceData.Count)
            {
                // Places the bin on the source axis. With 30 samples, bin 10 lands on 4.0, so
                // floor and ceiling are equal and sample 4 is copied. Bin 11 lands on 4.4.
                var indexFloat = (index / (float)TimeAmplitudeBinsCount) * this.sourceData.Count;
                var lowerIndex = (int)Math.Floor(indexFloat);
                var upperIndex = (int)Math.Ceiling(indexFloat);

                if (upperIndex >= this.sourceData.Count || upperIndex == lowerIndex)
                {
                    this.timeAmplitudeDataInConstantBins[index] = this.sourceData[lowerIndex];
                }
                else
                {
                    // Linear interpolation between the two neighbours, because upper − lower is 1.
                    // At 4.4 this is 0.4 × s[5] + 0.6 × s[4].
                    this.timeAmplitudeDataInConstantBins[index] = (indexFloat - lowerIndex) * this.sourceData[upperIndex] + (upperIndex - indexFloat) * this.sourceData[lowerIndex];
                }

                return;
            }

            // For sourceData with more elements than TimeAmplitudeBinsCount, spanning (index - 0.5) * sourceData.Count / TimeAmplitudeBinsCount, (index + 0.5) * sourceData.Count / TimeAmplitudeBinsCount) and ALWAYS use PEAK value
            var xStart = (int)Math.Max(Math.Ceiling(((index - 0.5) * this.sourceData.Count) / TimeAmplitudeBinsCount), 0);
            var xEnd = (int)Math.Min(Math.Floor(((index + 0.5) * this.sourceData.Count) / TimeAmplitudeBinsCount), this.sourceData.Count - 1);

            // The bin takes the largest sample in its span. With 150 samples, bin 10 spans
            // ceil(19) to floor(21), so samples 19..21. Bin 0 starts at ceil(−1) clamped to 0.
            // With exactly 75 samples, each span holds one sample.
            this.timeAmplitudeDataInConstantBins[index] = this.sourceData[xStart];
            for (int x = xStart + 1; x <= xEnd; x++)
            {
                if (this.sourceData[x] > this.timeAmplitudeDataInConstantBins[index])
                {
                    this.timeAmplitudeDataInConstantBins[index] = this.sourceData[x];
                }
            }
        }

        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "x on xStart comes from Cartesian coordinate system")]
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "x on xEnd comes from Cartesian coordinate system")]
        private void CreateDrawingGeometry()
        {
            var timeAmplitudeDataInBinsCount = this.timeAmplitudeDataInConstantBins.Length;
            // Builds one closed rectangle per bin. Bars are 2 units wide every 4 units, standing
            // on a baseline at y = 26. A bin value of 1 reaches y = 0, and 0.5 reaches y = 13.
            // Values outside 0..1 overshoot or go below the baseline.
            var drawingGeomerty = new PathGeometry();

            for (var barIndex = 0; barIndex < timeAmplitudeDataInBinsCount; barIndex++)
            {
                double xStart = barIndex * 4;
                double xEnd = xStart + 2;
                double y = (1 - this.timeAmplitudeDataInConstantBins[barIndex]) * 26;

                PathSegment[] pathSegments = new PathSegment[]
                {
                    new LineSegment(new Point(xStart, y), true),
                    new LineSegment(new Point(xEnd, y), true),
                    new LineSegment(new Point(xEnd, 26), true)
                };

                PathFigure pathFigure = new PathFigure(
                    new Point(xStart, 26),
                    pathSegments,
                    true);

                drawingGeomerty.Figures.Add(pathFigure);
            }

            // Both drawings share one geometry object. Only the clip set in the progress callback
            // tells the played part from the rest.
            this.NotPlayedGraphGeometryDrawing.Geometry = drawingGeomerty;
            this.PlayedGraphGeometryDrawing.Geometry = drawingGeomerty;
        }
    }
}
