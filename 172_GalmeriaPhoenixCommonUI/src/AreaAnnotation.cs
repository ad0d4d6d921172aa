/*
 * Connects WPF bindings to OxyPlot: AreaAnnotation holds the area's data as dependency properties
 * and copies them into its AreaAnnotationImplementation whenever CreateModel or
 * SynchronizeProperties runs. Outline turns two borders into one closed point list, used both for
 * the area and for its selected range. Render draws the area polygon first and then fills the
 * selected outline over it in SelectedRangeColor.
 */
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
	/// WPF annotation of an <see cref="AreaCurve"/>: the polygon between Points1 and Points2 (or the constant
	/// ConstantY2 when Points2 is empty); the selected range (SelectedPoints1/SelectedPoints2) is filled in
	/// SelectedRangeColor over it.
	/// </summary>
	public class AreaAnnotation : OxyPlot.Wpf.ShapeAnnotation, IHighlightable
	{
		/// <summary>
		/// The four point lists default to null, which Outline treats like an empty list and turns
		/// into no polygon.
		/// </summary>
		public static readonly DependencyProperty Points1Property = DependencyProperty.Register(nameof(Points1), typeof(IList<GraphPoint>), typeof(AreaAnnotation), new PropertyMetadata(null, DataChanged));
		public static readonly DependencyProperty Points2Property = DependencyProperty.Register(nameof(Points2), typeof(IList<GraphPoint>), typeof(AreaAnnotation), new PropertyMetadata(null, DataChanged));
		public static readonly DependencyProperty SelectedPoints1Property = DependencyProperty.Register(nameof(SelectedPoints1), typeof(IList<GraphPoint>), typeof(AreaAnnotation), new PropertyMetadata(null, DataChanged));
		public static readonly DependencyProperty SelectedPoints2Property = DependencyProperty.Register(nameof(SelectedPoints2), typeof(IList<GraphPoint>), typeof(AreaAnnotation), new PropertyMetadata(null, DataChanged));
		/// <summary>
		/// NaN means no constant bottom is set; Outline then closes the area at Y = 0.
		/// </summary>
		public static readonly DependencyProperty ConstantY2Property = DependencyProperty.Register(nameof(ConstantY2), typeof(double), typeof(AreaAnnotation), new PropertyMetadata(double.NaN, DataChanged));
		/// <summary>
		/// The default color has zero alpha, so ToOxyColor gives an invisible color and Render
		/// skips the selected fill until a color is set.
		/// </summary>
		public static readonly DependencyProperty SelectedRangeColorProperty = DependencyProperty.Register(nameof(SelectedRangeColor), typeof(Color), typeof(AreaAnnotation), new PropertyMetadata(default(Color), AppearanceChanged));
		/// <summary>
		/// IsHighlightingEnabled and IsDimmed have no change callback; they only store values.
		/// </summary>
		public static readonly DependencyProperty IsHighlightingEnabledProperty = DependencyProperty.Register(nameof(IsHighlightingEnabled), typeof(bool), typeof(AreaAnnotation), new PropertyMetadata(true));
		/// <summary>
		/// Only IsHighlighted has a callback, which raises HighlightedChanged with the new value.
		/// </summary>
		public static readonly DependencyProperty IsHighlightedProperty = DependencyProperty.Register(nameof(IsHighlighted), typeof(bool), typeof(AreaAnnotation), new PropertyMetadata(false, OnIsHighlightedChanged));
		public static readonly DependencyProperty IsDimmedProperty = DependencyProperty.Register(nameof(IsDimmed), typeof(bool), typeof(AreaAnnotation), new PropertyMetadata(false));

		public AreaAnnotation()
		{
			// Created once; SynchronizeProperties casts InternalAnnotation back, so it must remain
			// an AreaAnnotationImplementation.
			InternalAnnotation = new AreaAnnotationImplementation();
		}

		public IList<GraphPoint> Points1 { get => (IList<GraphPoint>)GetValue(Points1Property); set => SetValue(Points1Property, value); }

		public IList<GraphPoint> Points2 { get => (IList<GraphPoint>)GetValue(Points2Property); set => SetValue(Points2Property, value); }

		public IList<GraphPoint> SelectedPoints1 { get => (IList<GraphPoint>)GetValue(SelectedPoints1Property); set => SetValue(SelectedPoints1Property, value); }

		public IList<GraphPoint> SelectedPoints2 { get => (IList<GraphPoint>)GetValue(SelectedPoints2Property); set => SetValue(SelectedPoints2Property, value); }

		public double ConstantY2 { get => (double)GetValue(ConstantY2Property); set => SetValue(ConstantY2Property, value); }

		public Color SelectedRangeColor { get => (Color)GetValue(SelectedRangeColorProperty); set => SetValue(SelectedRangeColorProperty, value); }

		public bool IsHighlightingEnabled { get => (bool)GetValue(IsHighlightingEnabledProperty); set => SetValue(IsHighlightingEnabledProperty, value); }

		public bool IsHighlighted { get => (bool)GetValue(IsHighlightedProperty); set => SetValue(IsHighlightedProperty, value); }

		public bool IsDimmed { get => (bool)GetValue(IsDimmedProperty); set => SetValue(IsDimmedProperty, value); }

		public event EventHandler<EventArgs<bool>> HighlightedChanged;

		private static void OnIsHighlightedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			if ((bool)e.NewValue != (bool)e.OldValue)
			{
				((AreaAnnotation)d).HighlightedChanged?.Invoke(d, new EventArgs<bool>((bool)e.NewValue));
			}
		}

		public override OxyPlot.Annotations.Annotation CreateModel()
		{
			// Synchronizing first makes the returned model carry the current points and color.
			SynchronizeProperties();
			return InternalAnnotation;
		}

		public override void SynchronizeProperties()
		{
			base.SynchronizeProperties();
			var area = (AreaAnnotationImplementation)InternalAnnotation;
			// Cleared before refilling so points from an earlier synchronization do not stay in
			// the polygon.
			area.Points.Clear();
			area.Points.AddRange(AreaAnnotationImplementation.Outline(Points1, Points2, ConstantY2));
			// The selected range uses the same ConstantY2 bottom as the whole area.
			area.SelectedOutline = AreaAnnotationImplementation.Outline(SelectedPoints1, SelectedPoints2, ConstantY2);
			area.SelectedRangeColor = SelectedRangeColor.ToOxyColor();
		}
	}

	/// <summary>
	/// OxyPlot polygon of <see cref="AreaAnnotation"/>: the area's outline, then its selected range filled over it.
	/// </summary>
	public class AreaAnnotationImplementation : OxyPlot.Annotations.PolygonAnnotation, IDataPointProvider
	{
		/// <summary>
		/// Starts empty so Render can check Count before the first synchronization.
		/// </summary>
		public IList<DataPoint> SelectedOutline { get; set; } = new List<DataPoint>();

		public OxyColor SelectedRangeColor { get; set; }

		/// <summary>The outline of the area: the first border, then the second (or the constant Y) backwards.</summary>
		public static List<DataPoint> Outline(IList<GraphPoint> points1, IList<GraphPoint> points2, double constantY2)
		{
			// A null or empty first border gives an empty list; as SelectedOutline this is under
			// three points, so Render skips it.
			if (points1 == null || points1.Count == 0)
			{
				return new List<DataPoint>();
			}

			// Example: points1 (1,5),(2,6),(3,4) with no points2 and ConstantY2 NaN gives the
			// second border (1,0),(2,0),(3,0).
			IEnumerable<DataPoint> second = points2 != null && points2.Count > 0
				? points2.Select(p => (DataPoint)p)
				: points1.Select(p => new DataPoint(p.X, double.IsNaN(constantY2) ? 0 : constantY2));
			// The second border is reversed so the outline runs out along one border and back
			// along the other; the example yields (1,5),(2,6),(3,4),(3,0),(2,0),(1,0).
			return points1.Select(p => (DataPoint)p).Concat(second.Reverse()).ToList();
		}

		public override void Render(IRenderContext rc)
		{
			base.Render(rc);
			// Fewer than three points cannot enclose an area.
			if (SelectedOutline.Count < 3 || SelectedRangeColor.IsInvisible())
			{
				return;
			}

			// Drawn after base.Render so the fill lies over the area, clipped to the annotation's
			// clipping rectangle, with no stroke.
			rc.DrawClippedPolygon(GetClippingRect(), SelectedOutline.Select(Transform).ToList(), 2, SelectedRangeColor, OxyColors.Undefined, 0);
		}

		/// <summary>
		/// Converts a screen point into data coordinates through the axes' inverse transform.
		/// </summary>
		public virtual DataPoint? GetDataPoint(ScreenPoint screenPoint)
		{
			return InverseTransform(screenPoint);
		}
	}
}
