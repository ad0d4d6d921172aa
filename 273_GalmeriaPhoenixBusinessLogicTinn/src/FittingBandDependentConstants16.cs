namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    /// <summary>
    /// Tinnitus fitting band dependent constants for 16 fitting bands.
    /// </summary>
    internal class FittingBandDependentConstants16 : IFittingBandDependentConstants
    {
        /// <inheritdoc/>
        public double[] GetDeltaGTinnitus()
        {
            // Fifteen values; the array is rebuilt on each call, so callers may change it without
            // affecting later calls.
            double[] deltaGTinnitus = { 0.0, 5, 5, 5, 5, 5, 8, 20, 20, 20, 20, 20, 20, 20, 20 };

            return deltaGTinnitus;
        }
    }
}
