using System.Linq;
using Syrora.MpHal.HIConnectionManager;
using Galmeria.Phoenix.BusinessLogic.HIConnection;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

/// <summary>
/// Extensions for Detect catalog conversion.
/// </summary>
internal static class DetectCatalogExtensions
{
    /// <summary>
    /// Convert MPHAL Detect catalog to phoenix catalog.
    /// </summary>
    /// <param name="detectCatalog">MPHAL Detect catalog.</param>
    /// <returns>Phoenix Detect catalog.</returns>
    internal static global::Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCatalog ToPhoenixType(this global::Syrora.MpHal.HIConnectionManager.DetectCatalog detectCatalog)
    {
        // A new Phoenix catalog is built, and the operation order of the source is kept. A null
        // Operations sequence would make Select throw. An empty one gives an empty array.
        return new global::Galmeria.Phoenix.BusinessLogic.HIConnection.DetectCatalog
        {
            // ToArray copies the result, so later changes to the source sequence are not seen
            // here. Each element goes through OperationInfo.ToPhoenixType.
            Operations = detectCatalog.Operations.Select(x => x.ToPhoenixType()).ToArray()
        };
    }
}
