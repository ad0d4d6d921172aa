/*
 * Declares a single-method contract that supplies one array of double values.
 */
namespace Galmeria.Phoenix.BusinessLogic.TinnitusEngine
{
    public interface IFittingBandDependentConstants
    {
        double[] GetDeltaGTinnitus();
    }
}
