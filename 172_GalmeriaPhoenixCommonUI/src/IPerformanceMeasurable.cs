using System.Windows;

namespace Galmeria.Phoenix.CommonUI
{
    /// <summary>
    /// Defines a contract for objects that set end-to-end performance start point.
    /// </summary>
    internal interface IPerformanceMeasurable
    {
        /// <summary>
        /// Sets the start point of end-to-end performance.
        /// </summary>
        void SetPerformanceStartPoint();
    }
}
