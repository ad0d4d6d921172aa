namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Input;

	/// <summary>
	/// Curve shown as stacked columns: each point a column, with the column's label data and the command its columns run.
	/// </summary>
	public class StackedCurve : Curve
	{
		public StackedCurve(IEnumerable<GraphPoint> points, Func<Point, string> toolTipResolver = null, Func<string> labelResolver = null)
			: base(points, toolTipResolver, labelResolver)
		{
		}

		/// <summary>Gets or sets the label data of the columns (one per point).</summary>
		public ExtendedHierarchicalUIData[] Data
		{
			get { return GetBackingValue<ExtendedHierarchicalUIData[]>(); }
			set { SetBackingValue(value); }
		}

		/// <summary>Gets or sets the command of the columns.</summary>
		public ICommand Command
		{
			get { return GetBackingValue<ICommand>(); }
			set { SetBackingValue(value); }
		}

		protected override Curve CreateInstanceForCopy()
		{
			return new StackedCurve(null);
		}

		protected override void CopyPropertiesTo(Curve curve)
		{
			base.CopyPropertiesTo(curve);
			((StackedCurve)curve).Data = Data;
			((StackedCurve)curve).Command = Command;
		}
	}
}
