// using Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription.Base.Exceptions;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine.Prescription
{
    /// <summary>
    /// Interface that provides access to fitting band dependant constants
    /// </summary>
    public interface IFittingBandDependentConstants
    {
        /// <summary>
        /// Gets the delta g tinnitus based on the given signal
        /// </summary>
        /// <returns>The delta g tinnitus vector</returns>
        double[] GetDeltaGTinnitus();
    }
}
