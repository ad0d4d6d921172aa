/*
 * Coupler and ear types, numbered from 0 (Undefined) to 7.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public enum RemCouplerType
{
    Undefined,
    RealEar,
    CouplerType711,
    CouplerType2cc,
    FreibKK,
    FreibKKK,
    EarSimulator,
    CouplerType041
}
