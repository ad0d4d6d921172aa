using OxyPlot;
using OxyPlot.Annotations;

namespace Galmeria.Phoenix.CommonUI
{
	/// <summary>
	/// Provides an implementation of IDataPointProvider for OxyPlot's LineAnnotation.
	/// </summary>
	/// <seealso cref="OxyPlot.Annotations.LineAnnotation"/>
	public class LineAnnotationImplementation : OxyPlot.Annotations.LineAnnotation, IDataPointProvider
	{
		public DataPoint? GetDataPoint(ScreenPoint screenPoint)
		{
			// Ignores the screen point and returns the annotation's own X and Y.
			return new DataPoint(this.X, this.Y);
		}

	}
}
