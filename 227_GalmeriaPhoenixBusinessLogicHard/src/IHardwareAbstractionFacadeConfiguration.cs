/*
 * Supplies configuration strings: three key names and a program string.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

public interface IHardwareAbstractionFacadeConfiguration
{
    string ASTHIIGMaxCenterFrequenciesKey { get;  }
    string ASTHIIGMaxCrossoverFrequenciesKey { get; }
    string ASTHIGainMPOCenterFrequenciesKey { get; }
    string ProgramStringP1 { get; }
}
