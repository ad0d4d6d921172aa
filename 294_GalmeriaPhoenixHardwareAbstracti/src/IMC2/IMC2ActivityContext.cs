/*
 * Two-value enum marking an IMC2 activity as starting or stopping.
 */
using Himsa.IMC2.DataDefinitions;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2
{
    public enum IMC2ActivityContext
    {
        Start,
        Stop
    };
}
