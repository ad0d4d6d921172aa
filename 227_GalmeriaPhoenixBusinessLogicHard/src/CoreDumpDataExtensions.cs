/*
 * Builds business-logic core dump metadata from the hardware layer's core dump info by passing its
 * latest id, then its list of ids, to the CoreDumpMetadata constructor.
 */
using Syrora.MpHal.CoreDumpManager;

using Galmeria.Phoenix.BusinessLogic.CoreDump;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class CoreDumpDataExtensions
    {
        internal static CoreDumpMetadata ToPhoenixType(
            this CoreDumpInfo coreDumpInfo)
        {
            return new CoreDumpMetadata(
                coreDumpInfo.LatestCoreDumpId,
                coreDumpInfo.CoreDumpIds);
        }
    }
}
