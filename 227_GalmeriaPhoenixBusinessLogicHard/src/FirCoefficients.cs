// using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacadeInterface;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Holds the two coefficient arrays as given; the constructor neither copies nor checks them,
    /// so either may be null and callers share the same array instances.
    /// </summary>
    internal class FirCoefficients : IFirCoefficients, IGenericActionResponse
    {
        /// <summary>
        /// Returns the name of the action.
        /// </summary>
        public string ActionName => GetAntiFeedbackCoefficientsAction.GetAntiFeedbackCoefficientsActionName;

        /// <summary>
        /// Returns the front FIR coefficients.
        /// </summary>
        public double[] FirCoefficientsFront { get; }

        /// <summary>
        /// Return the rear FIR coefficients.
        /// </summary>
        public double[] FirCoefficientsRear { get; }

        /// <summary>
        /// Create a new instance of FirCoefficients.
        /// </summary>
        public FirCoefficients(double[] firCoefficientsFront, double[] firCoefficientsRear)
        {
            // Front is fed from the device output named firCoef1, which the action reads as the
            // backward set.
            FirCoefficientsFront = firCoefficientsFront;
            FirCoefficientsRear = firCoefficientsRear;
        }
    }
}
