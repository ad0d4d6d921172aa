namespace Galmeria.Phoenix.CommonUI
{
	using System;
	using OxyPlot;

	/// <summary>
	/// Provides helper methods to compare two data points. Use it only inside this module.
	/// </summary>
	internal static class DataPointExtensions
	{
		/// <summary>
		/// Determines whether the specified <paramref name="point"/> is different from the <paramref name="other"/> point.
		/// </summary>
		/// <param name="point"></param>
		/// <param name="other"></param>
		/// <returns></returns>
		public static bool IsDifferentThan(this DataPoint? point, DataPoint? other)
		{
			const double precision = double.Epsilon;

			// Two nulls count as equal, and a null against a value counts as different. Otherwise
			// any coordinate difference greater than double.Epsilon, the smallest positive double,
			// counts.
			return point == null && other != null
				   || point != null && other == null
				   || point != null && other != null && (Math.Abs(point.Value.X - other.Value.X) > precision || Math.Abs(point.Value.Y - other.Value.Y) > precision);
		}
	}
}
