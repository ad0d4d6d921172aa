/*
 * Holds optional unaided and aided SII values as nullable integers.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.IMC2;

public class SiiData
{
    public int? Unaided { get; set; }
    public int? Aided { get; set; }
}
