namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Tinnitus fitting band dependent constants for 24 fitting bands.
    /// </summary>
    internal class FittingBandDependentConstants24 : IFittingBandDependentConstants
    {
        /// <inheritdoc/>
        public double[] GetDeltaGTinnitus()
        {
            // Twenty-three values, one fewer than the band count, in the same way the sixteen-band
            // table holds fifteen; a new array is returned on each call.
            double[] deltaGTinnitus = { 0.0, 5, 5, 5, 5, 5, 8, 20, 10,
                                        10, 10, 10, 10, 10, 10, 10,
                                        10, 10, 10, 10, 10, 10, 10};

            return deltaGTinnitus;
        }
    }
}
