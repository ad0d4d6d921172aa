namespace Galmeria.Phoenix.CommonUI.Support
{
    /// <summary>
    /// This interface should be implemented by the UCL and Interface curves, used for validation of curve lines.
    /// </summary>
    public interface ICanAddCurve
    {
        /// <summary>
        /// Checks if the inputLevel can be added to the graph.
        /// </summary>
        /// <param name="inputLevel">The new UCL value.</param>
        /// <param name="type">Type of the curve.</param>
        /// <returns>True if it's possible otherwise false.</returns>
        bool CanAddCurve(double inputLevel, UiCurveType type);
    }
}
