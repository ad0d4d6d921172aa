using System;
using System.Windows;
using System.Windows.Input;
namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Provides data for mouse button events in a graph aware grid.
	/// </summary>
	public class GraphMouseButtonEventArgs : EventArgs
	{
		/// <summary>
		/// Gets the arguments of a mouse button event.
		/// </summary>
		public MouseButtonEventArgs MouseButtonEventArgs { get; private set; }

		/// <summary>
		/// Gets the data point in the graph's coordinate system.
		/// </summary>
		public Point DataPoint { get; private set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="GraphMouseButtonEventArgs" /> class.
		/// </summary>
		/// <param name="e">The mouse button event arguments.</param>
		/// <param name="point">The data point.</param>
		public GraphMouseButtonEventArgs(MouseButtonEventArgs e, Point point)
		{
			// Keeps the original WPF arguments so handlers can read the button and set Handled.
			// DataPoint is in data coordinates, not screen pixels.
			MouseButtonEventArgs = e;
			DataPoint = point;
		}
	}
}
