namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Media;
	using OxyPlot;
	using OxyPlot.Wpf;

	/// <summary>
	/// WPF area series of an <see cref="AreaCurve"/>: the area between Points and Points2 (or the constant
	/// ConstantY2 when Points2 is empty); the selected range (SelectedPoints/SelectedPoints2) is filled in
	/// SelectedRangeColor over it.
	/// </summary>
	public class AreaSeries : OxyPlot.Wpf.Series, IHighlightable
	{
		public static readonly DependencyProperty PointsProperty = DependencyProperty.Register(nameof(Points), typeof(IList<GraphPoint>), typeof(AreaSeries), new PropertyMetadata(null, DataChanged));
		public static readonly DependencyProperty Points2Property = DependencyProperty.Register(nameof(Points2), typeof(IList<GraphPoint>), typeof(AreaSeries), new PropertyMetadata(null, DataChanged));
		public static readonly DependencyProperty SelectedPointsProperty = DependencyProperty.Register(nameof(SelectedPoints), typeof(IList<GraphPoint>), typeof(AreaSeries), new PropertyMetadata(null, DataChanged));
		public static readonly DependencyProperty SelectedPoints2Property = DependencyProperty.Register(nameof(SelectedPoints2), typeof(IList<GraphPoint>), typeof(AreaSeries), new PropertyMetadata(null, DataChanged));
		public static readonly DependencyProperty ConstantY2Property = DependencyProperty.Register(nameof(ConstantY2), typeof(double), typeof(AreaSeries), new PropertyMetadata(double.NaN, DataChanged));
		public static readonly DependencyProperty FillProperty = DependencyProperty.Register(nameof(Fill), typeof(Color), typeof(AreaSeries), new PropertyMetadata(ConverterExtensions.Automatic, AppearanceChanged));
		public static readonly DependencyProperty SelectedRangeColorProperty = DependencyProperty.Register(nameof(SelectedRangeColor), typeof(Color), typeof(AreaSeries), new PropertyMetadata(default(Color), AppearanceChanged));
		public static readonly DependencyProperty IsHighlightingEnabledProperty = DependencyProperty.Register(nameof(IsHighlightingEnabled), typeof(bool), typeof(AreaSeries), new PropertyMetadata(true));
		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(nameof(IsHighlighted), typeof(bool), typeof(AreaSeries), new PropertyMetadata(false, OnIsHighlightedChanged));
		public static readonly DependencyProperty IsDimmedProperty = DependencyProperty.Register(nameof(IsDimmed), typeof(bool), typeof(AreaSeries), new PropertyMetadata(false));

		public AreaSeries()
		{
			InternalSeries = new AreaSeriesImplementation();
		}

		public IList<GraphPoint> Points { get => (IList<GraphPoint>)GetValue(PointsProperty); set => SetValue(PointsProperty, value); }

		public IList<GraphPoint> Points2 { get => (IList<GraphPoint>)GetValue(Points2Property); set => SetValue(Points2Property, value); }

		public IList<GraphPoint> SelectedPoints { get => (IList<GraphPoint>)GetValue(SelectedPointsProperty); set => SetValue(SelectedPointsProperty, value); }

		public IList<GraphPoint> SelectedPoints2 { get => (IList<GraphPoint>)GetValue(SelectedPoints2Property); set => SetValue(SelectedPoints2Property, value); }

		public double ConstantY2 { get => (double)GetValue(ConstantY2Property); set => SetValue(ConstantY2Property, value); }

		public Color Fill { get => (Color)GetValue(FillProperty); set => SetValue(FillProperty, value); }

		public Color SelectedRangeColor { get => (Color)GetValue(SelectedRangeColorProperty); set => SetValue(SelectedRangeColorProperty, value); }

		public bool IsHighlightingEnabled { get => (bool)GetValue(IsHighlightingEnabledProperty); set => SetValue(IsHighlightingEnabledProperty, value); }

		public bool IsHighlighted { get => (bool)GetValue(IsHighlightedProperty); set => SetValue(IsHighlightedProperty, value); }

		public bool IsDimmed { get => (bool)GetValue(IsDimmedProperty); set => SetValue(IsDimmedProperty, value); }

		public event EventHandler<EventArgs<bool>> HighlightedChanged;

		private static void OnIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue != (bool)e.OldValue)
			{
				((AreaSeries)d).HighlightedChanged?.Invoke(d, new EventArgs<bool>((bool)e.NewValue));
			}
		}

		protected override void SynchronizeProperties(OxyPlot.Series.Series series)
		{
			base.SynchronizeProperties(series);
			var area = (AreaSeriesImplementation)series;
			area.Points.Clear();
			area.Points.AddRange(ToDataPoints(Points));
			area.Points2.Clear();
			area.Points2.AddRange(ToDataPoints(Points2));
			area.ConstantY2 = double.IsNaN(ConstantY2) ? 0 : ConstantY2;
			area.Color = Color.ToOxyColor();
			area.Fill = Fill.ToOxyColor();
			area.SelectedPoints = ToDataPoints(SelectedPoints).ToList();
			area.SelectedPoints2 = ToDataPoints(SelectedPoints2).ToList();
			area.SelectedRangeColor = SelectedRangeColor.ToOxyColor();
		}

		private static IEnumerable<DataPoint> ToDataPoints(IEnumerable<GraphPoint> points)
		{
			return points?.Select(p => (DataPoint)p) ?? Enumerable.Empty<DataPoint>();
		}
	}

	/// <summary>
	/// OxyPlot area series of <see cref="AreaSeries"/>: the area, then its selected range filled over it.
	/// </summary>
	public class AreaSeriesImplementation : OxyPlot.Series.AreaSeries, IDataPointProvider
	{
		public List<DataPoint> SelectedPoints { get; set; } = new List<DataPoint>();

		public List<DataPoint> SelectedPoints2 { get; set; } = new List<DataPoint>();

		public OxyColor SelectedRangeColor { get; set; }

		public override void Render(IRenderContext rc)
		{
			base.Render(rc);
			if (SelectedPoints.Count < 2 || SelectedRangeColor.IsInvisible())
			{
				return;
			}

			IEnumerable<DataPoint> lower = SelectedPoints2.Count > 0
				? SelectedPoints2
				: SelectedPoints.Select(p => new DataPoint(p.X, ConstantY2));
			var polygon = SelectedPoints.Concat(lower.Reverse()).Select(p => Transform(p)).ToList();
			rc.DrawClippedPolygon(GetClippingRect(), polygon, 2, SelectedRangeColor, OxyColors.Undefined, 0);
		}

		public virtual DataPoint? GetDataPoint(ScreenPoint screenPoint)
		{
			return GetNearestPoint(screenPoint, true)?.DataPoint;
		}
	}
}
