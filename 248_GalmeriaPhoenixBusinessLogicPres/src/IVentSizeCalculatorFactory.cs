using Galmeria.Phoenix.BusinessLogic.RationaleEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
    /// <summary>
    /// Interface for vent size calculator factories.
    /// </summary>
    internal interface IVentSizeCalculatorFactory
    {
        /// <summary>
        /// Gets the appropriate vent size calculator for the provided rationale.
        /// </summary>
        /// <param name="rationaleName">The rationale name.</param>
        /// <returns>The appropriate vent size calculator for the provided rationale.</returns>
        IVentSizeCalculator GetVentSizeCalculator(string rationaleName);
    }
}
