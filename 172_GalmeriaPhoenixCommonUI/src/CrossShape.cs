namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Windows;
	using System.Windows.Media;
	using System.Windows.Shapes;

	/// <summary>
	/// Represents a cross shape.
	/// Creates out of the line the cross shape.
	///                                    r
	///    (0,-s)           (s,-s)   (s+r1,-s)
	///         ___________________      ___________________
	///        |                        /                        
	///        |              (s,-s-r3) /_______________________
	///        |____________           \                        
	///        |
	///        |
	///    (0,0)             (s,0)   (s+r2,0)
	/// </summary>
	public class CrossShape : Shape
	{
		/// <summary>
		/// Cached outline. InvalidateShape clears it whenever SegmentSize, RadiusX, RadiusY or
		/// StrokeThickness changes, and DefiningGeometry rebuilds it on the next read.
		/// </summary>
		private Geometry polylineGeometry = null;

		/// <summary>
		/// The segment size dependency property.  
		/// </summary>
		public static readonly DependencyProperty SegmentSizeProperty = DependencyProperty.Register(
																				nameof(SegmentSize),
																				typeof(double),
																				typeof(CrossShape),
																				new FrameworkPropertyMetadata(
																					3d,
																					FrameworkPropertyMetadataOptions.AffectsRender |
																					FrameworkPropertyMetadataOptions.AffectsMeasure,
																					OnCrossPropertyChanged));

		/// <summary>
		/// Gets or sets the SegmentSize property. This dependency property indicates the segment size to be added to the cross shape.
		/// </summary>
		public double SegmentSize
		{
			get { return (double)GetValue(SegmentSizeProperty); }
			set { SetValue(SegmentSizeProperty, value); }
		}

		/// <summary>
		/// The radius x dependency property.  
		/// </summary>
		public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register(
																				nameof(RadiusX),
																				typeof(double),
																				typeof(CrossShape),
																				new FrameworkPropertyMetadata(
																					0d,
																					FrameworkPropertyMetadataOptions.AffectsRender |
																					FrameworkPropertyMetadataOptions.AffectsMeasure,
																					OnCrossPropertyChanged));

		/// <summary>
		/// Gets or sets the RadiusX property. This dependency property indicates the horizontal radius that adds to the width of the cross shape.
		/// </summary>
		public double RadiusX
		{
			get { return (double)GetValue(RadiusXProperty); }
			set { SetValue(RadiusXProperty, value); }
		}

		/// <summary>
		/// The radius y dependency property.  
		/// </summary>
		public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register(
																				nameof(RadiusY),
																				typeof(double),
																				typeof(CrossShape),
																				new FrameworkPropertyMetadata(
																					0d,
																					FrameworkPropertyMetadataOptions.AffectsRender |
																					FrameworkPropertyMetadataOptions.AffectsMeasure,
																					OnCrossPropertyChanged));

		/// <summary>
		/// Gets or sets the RadiusY property. This dependency property indicates the vertical radius that adds to the height of the cross shape.
		/// </summary>
		public double RadiusY
		{
			get { return (double)GetValue(RadiusYProperty); }
			set { SetValue(RadiusYProperty, value); }
		}

		/// <summary>
		/// The default StrokeThickness for this type is overridden to 0, and its change callback
		/// drops the cached outline, because the offsets depend on the thickness.
		/// </summary>
		static CrossShape()
		{
			//The cross shape is initialized for const (0,0), to avoid risk of shape overflowing grid row (mainly at initialization level) .
			//ISSUE: In the WPF default behavior, shapes do not get clipped by their parent. ClipToBounds does not solve the problem. 
			//Such shapes are drawn independently from their parents or sizes. 
			//HACK: Here, the shape is initialized on Render Size - StrokeThickness = 0
			Shape.StrokeThicknessProperty.OverrideMetadata(typeof(CrossShape), (PropertyMetadata)new FrameworkPropertyMetadata(0d, OnStrokeThicknessChanged));
		}

		/// <summary>
		/// The offsets are the radii minus half the stroke, so a new thickness makes the cached
		/// outline stale.
		/// </summary>
		private static void OnStrokeThicknessChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CrossShape cross = (CrossShape)d;
			cross.InvalidateShape();
	}

		/// <summary>
		/// WPF reads this during measure and render. The outline is built only when the cache is
		/// empty.
		/// </summary>
		protected override Geometry DefiningGeometry
		{
			get
			{
				if(polylineGeometry == null)
				{
					polylineGeometry = CreateShapeGeometry();
				}

				return polylineGeometry;
			}
		}

		private Geometry CreateShapeGeometry()
		{
			// With both radii zero the cross has no arms, so nothing is drawn whatever SegmentSize
			// is.
			if(Math.Abs(RadiusX) < double.Epsilon && Math.Abs(RadiusY) < double.Epsilon)
			{
				return Geometry.Empty;
			}

			var points = CrossShapePoints;
			var pathFigure = new PathFigure();

			if(points == null)
			{
				return Geometry.Empty;
			}

			if(points.Count > 0)
			{
				pathFigure.StartPoint = points[0];
				if(points.Count > 1)
				{
					// PolyLineSegment takes every point after the start point, so the array holds
					// Count - 1 entries.
					Point[] polyPoints = new Point[points.Count - 1];
					for(var i = 1; i < points.Count; i++)
					{
						polyPoints[i - 1] = points[i];
					}

					pathFigure.Segments.Add(new PolyLineSegment(polyPoints, true));
				}
			}

			PathGeometry pathGeometry = new PathGeometry();
			pathGeometry.Figures.Add(pathFigure);
			pathGeometry.FillRule = FillRule.EvenOdd;

			// A degenerate figure with empty bounds is reported as Geometry.Empty rather than as
			// an empty path.
			return pathGeometry.Bounds == Rect.Empty ? Geometry.Empty : pathGeometry;
		}

		private PointCollection CrossShapePoints
		{
			get
			{ 
				// Each radius is inset by half the stroke so the stroke's outer edge stays within
				// the radius. With RadiusY 4 and StrokeThickness 2, yOffset is 3. With RadiusY 1
				// and StrokeThickness 4, it is clamped to 0.
				double yOffset = Math.Max(0, RadiusY - (StrokeThickness / 2));
				double xOffset = Math.Max(0, RadiusX - (StrokeThickness / 2));
				// The outline runs around a SegmentSize square from (0,0) to (S,-S), with arms
				// yOffset deep below and above and xOffset wide to the right and left. With S 3
				// and both offsets 2, it spans x -2..5 and y -5..2. The last point retraces a
				// tenth of the first edge.
				return new PointCollection()
				{
					new Point(0, 0),
					new Point(0, yOffset),
					new Point(SegmentSize, yOffset), //RadiusXY_StrokeThickness just to avoid overflow from grid tile, clip issue
					new Point(SegmentSize, 0),
					new Point(SegmentSize + xOffset, 0),
					new Point(SegmentSize + xOffset, -SegmentSize),
					new Point(SegmentSize, -SegmentSize),
					new Point(SegmentSize, -SegmentSize - yOffset),
					new Point(0, -SegmentSize - yOffset),
					new Point(0, -SegmentSize),
					new Point(-xOffset, -SegmentSize),
					new Point(-xOffset, 0),
					new Point(0, 0), // Initial point to account for stroke thickness offsets - ISSUE: Clipping uncompletes the shape drawing.
					new Point(0, 0.1 * yOffset) // Stroke thickness offset, so that it does not clip
				};
			}
		}
		/// <summary>
		/// This only clears the cache. The AffectsRender and AffectsMeasure flags on the metadata
		/// trigger the redraw.
		/// </summary>
		private static void OnCrossPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			CrossShape cross = (CrossShape)d;
			cross.InvalidateShape();
		}

		private void InvalidateShape()
		{
			polylineGeometry = null;
		}
	}
}
