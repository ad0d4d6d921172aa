using Syrora.MpHal.HIConnectionManager;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for Detect command builder conversion.
/// </summary>
internal static class DetectCommandBuilderExtensions
{
    /// <summary>
    /// Convert MPHAL factory to phoenix builder.
    /// </summary>
    /// <param name="detectCommandBuilder">MPHAL Detect command builder factory.</param>
    /// <param name="detectCatalog">Detect catalog.</param>
    /// <returns>Phoenix Detect command builder.</returns>
    internal static global::Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.IDetectCommandBuilder ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.IDetectCommandBuilder detectCommandBuilder, DetectCatalog detectCatalog)
    {
        // The hardware-layer builder passed in is not used. Only the converted catalog goes into
        // the new Phoenix DetectCommandBuilder, so any state held in that builder is lost.
        return new DetectCommandBuilder(detectCatalog.ToPhoenixType());
    }
}
