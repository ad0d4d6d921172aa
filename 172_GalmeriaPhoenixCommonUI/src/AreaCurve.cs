namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using JetBrains.Annotations;

	/// <summary>
	/// Curve of an area: between its points and Points2, or between its points and the constant AreaLimitsY
	/// (a straight bar). The graph shows it as an area series or an area annotation.
	/// </summary>
	public class AreaCurve : Curve
	{
		public AreaCurve(IEnumerable<GraphPoint> points1, IEnumerable<GraphPoint> points2, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: base(points1, toolTipResolver, labelResolver)
		{
			Points2 = points2 != null ? new GraphPointCollection(points2) : new GraphPointCollection();
			AreaLimitsY = double.NaN;
		}

		public AreaCurve(IEnumerable<GraphPoint> points1, IEnumerable<GraphPoint> points2, [CanBeNull] PhoenixRange selectedRange, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: base(points1, selectedRange, toolTipResolver, labelResolver)
		{
			Points2 = points2 != null ? new GraphPointCollection(points2) : new GraphPointCollection();
			AreaLimitsY = double.NaN;
			SelectedPoints2 = new GraphPointCollection();
			UpdateSelectedPoints2(selectedRange);
		}

		public AreaCurve(IEnumerable<GraphPoint> points1, double limitationY, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: this(points1, (IEnumerable<GraphPoint>)null, toolTipResolver, labelResolver)
		{
			AreaLimitsY = limitationY;
		}

		public AreaCurve(IEnumerable<GraphPoint> points1, double limitationY, [CanBeNull] PhoenixRange selectedRange, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: this(points1, (IEnumerable<GraphPoint>)null, selectedRange, toolTipResolver, labelResolver)
		{
			AreaLimitsY = limitationY;
		}

		/// <summary>Gets the second border of the area (empty when the area ends at <see cref="AreaLimitsY"/>).</summary>
		public GraphPointCollection Points2
		{
			get { return GetBackingValue<GraphPointCollection>(); }
			private set { SetBackingValue(value); }
		}

		/// <summary>Gets the points of <see cref="Points2"/> in the selected range.</summary>
		public GraphPointCollection SelectedPoints2
		{
			get { return GetBackingValue<GraphPointCollection>(); }
			private set { SetBackingValue(value); }
		}

		/// <summary>Gets the constant Y the area ends at when it has no <see cref="Points2"/> (NaN otherwise).</summary>
		public double AreaLimitsY
		{
			get { return GetBackingValue<double>(); }
			private set { SetBackingValue(value); }
		}

		public override void Update(Curve newCurve)
		{
			base.Update(newCurve);
			if (newCurve is AreaCurve areaCurve)
			{
				Points2.Reset(areaCurve.Points2);
				AreaLimitsY = areaCurve.AreaLimitsY;
				if (areaCurve.SelectedPoints2 != null)
				{
					SelectedPoints2?.Reset(areaCurve.SelectedPoints2);
				}
			}
		}

		public override void Update([CanBeNull] PhoenixRange selectedRange)
		{
			base.Update(selectedRange);
			UpdateSelectedPoints2(selectedRange);
		}

		protected override Curve CreateInstanceForCopy()
		{
			return new AreaCurve(null, (IEnumerable<GraphPoint>)null, null, null);
		}

		protected override void CopyPropertiesTo(Curve curve)
		{
			base.CopyPropertiesTo(curve);
			var areaCurve = (AreaCurve)curve;
			areaCurve.Points2 = Points2 != null ? new GraphPointCollection(Points2) : null;
			areaCurve.SelectedPoints2 = SelectedPoints2 != null ? new GraphPointCollection(SelectedPoints2) : null;
			areaCurve.AreaLimitsY = AreaLimitsY;
		}

		private void UpdateSelectedPoints2([CanBeNull] PhoenixRange selectedRange)
		{
			if (selectedRange == null || Points2.IsNullOrEmpty())
			{
				SelectedPoints2?.Clear();
				return;
			}

			SelectedPoints2?.Reset(Points2.Where(c => c.X >= selectedRange.From && c.X <= selectedRange.To));
		}
	}

	/// <summary>
	/// Area curve carrying data of its own (e.g. the name of the risk band it shows).
	/// </summary>
	public class AreaCurve<T> : AreaCurve
	{
		public AreaCurve(IEnumerable<GraphPoint> points1, IEnumerable<GraphPoint> points2, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: base(points1, points2, toolTipResolver, labelResolver)
		{
		}

		public AreaCurve(IEnumerable<GraphPoint> points1, IEnumerable<GraphPoint> points2, [CanBeNull] PhoenixRange selectedRange, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: base(points1, points2, selectedRange, toolTipResolver, labelResolver)
		{
		}

		public AreaCurve(IEnumerable<GraphPoint> points1, double limitationY, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: base(points1, limitationY, toolTipResolver, labelResolver)
		{
		}

		public AreaCurve(IEnumerable<GraphPoint> points1, double limitationY, [CanBeNull] PhoenixRange selectedRange, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: base(points1, limitationY, selectedRange, toolTipResolver, labelResolver)
		{
		}

		/// <summary>Gets or sets the curve's data.</summary>
		public T Data
		{
			get { return GetBackingValue<T>(); }
			set { SetBackingValue(value); }
		}

		protected override Curve CreateInstanceForCopy()
		{
			return new AreaCurve<T>(null, (IEnumerable<GraphPoint>)null, null, null);
		}

		protected override void CopyPropertiesTo(Curve curve)
		{
			base.CopyPropertiesTo(curve);
			((AreaCurve<T>)curve).Data = Data;
		}
	}
}
