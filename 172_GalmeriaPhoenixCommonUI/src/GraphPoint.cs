/*
 * Wraps an OxyPlot DataPoint so X and Y can be set independently and adds an optional marker name
 * used in ToString.
 */
using System;
using OxyPlot;
using System.Globalization;
namespace Galmeria.Phoenix.CommonUI
{
	public class GraphPoint : OxyPlot.IDataPointProvider
	{
		/// <summary>
		/// A new GraphPoint holds the default DataPoint, so X and Y start at 0.
		/// </summary>
		private DataPoint dataPoint;

		public GraphPoint()
		{
		}

		public GraphPoint(double x, double y)
		{
			X = x;
			Y = y;
		}

		public static explicit operator DataPoint(GraphPoint graphPoint)
		{
			return graphPoint.dataPoint;
		}

		public double X
		{
			get
			{
				return dataPoint.X;
			}
			set
			{
				// OxyPlot 2's DataPoint is immutable
				dataPoint = new DataPoint(value, dataPoint.Y);
			}
		}

		public double Y
		{
			get
			{
				return dataPoint.Y;
			}
			set
			{
				dataPoint = new DataPoint(dataPoint.X, value);
			}
		}

		public string MarkerName { get; set; }

		public DataPoint GetDataPoint()
		{
			return dataPoint;
		}

		public override string ToString()
		{
			// With Y 3.5, X 1000 and MarkerName "Peak", this gives "3.5 @ 1000 Hz (Peak)".
			string returnString = String.Format(CultureInfo.InvariantCulture, "{0} @ {1} Hz", Y, X);
			if (!String.IsNullOrWhiteSpace(MarkerName))
			{
				returnString = String.Format(CultureInfo.InvariantCulture, "{0} ({1})", returnString, MarkerName);
			}
			return returnString;
		}
	}
}
