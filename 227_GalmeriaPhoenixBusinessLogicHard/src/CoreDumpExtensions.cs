/*
 * Converts core dumps in both directions between the business-logic RawCoreDump and the hardware
 * layer's CoreDump, keeping the id and moving the dump data.
 */
using System;

using Syrora.MpHal.CoreDumpManager;

using Galmeria.Phoenix.BusinessLogic.CoreDump;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    internal static class CoreDumpExtensions
    {
        internal static global::Syrora.MpHal.CoreDumpManager.CoreDump ToHalType(
            this RawCoreDump rawCoreDump)
        {
            return new global::Syrora.MpHal.CoreDumpManager.CoreDump
                       {
                           // Going to the hardware form, the dump data is read as a Base64 string
                           // and decoded to bytes; input that is not valid Base64 throws
                           // FormatException.
                           Id = rawCoreDump.CoreDumpId,
                           Data = Convert.FromBase64String(rawCoreDump.CoreDumpData)
                       };
        }

        internal static RawCoreDump ToPhoenixType(
            this global::Syrora.MpHal.CoreDumpManager.CoreDump coreDump)
        {
            // The reverse direction hands the hardware id and byte data unchanged to the
            // RawCoreDump constructor.
            return new RawCoreDump(coreDump.Id, coreDump.Data);
        }
    }
}
