using OxyPlot;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines methods to convert from screen point to DataPoint.
    /// </summary>
    public interface IDataPointProvider
    {
        /// <summary>
        /// Gets data point from screen point.
        /// </summary>
        /// <param name="screenPoint">Screen point.</param>
        /// <returns>Returns DataPoint if screen point is within data points bounds, otherwise returns null.</returns>
        DataPoint? GetDataPoint(ScreenPoint screenPoint);
    }
}
