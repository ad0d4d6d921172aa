/*
 * Exposes separate front and rear FIR coefficient arrays.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IFirCoefficients
{
    double[] FirCoefficientsFront { get; }

    double[] FirCoefficientsRear { get; }
}
