using System.Collections.Generic;

namespace Syrora.MpConfig
{
    /// <summary>
    /// Lookup tables for HIPC (source) and HIID (target) property names used when translating
    /// hardware descriptions.
    /// </summary>
    internal static class HipcModelConstants
    {
        internal static readonly string[] AllAcousticsHipcProperties =  { "HIPC.Earpiece", "HIPC.Hook", "HIPC.Vent", "HIPC.Tubing", "HIPC.AttachmentMethod" };

        internal static readonly string[] AllAcousticsHiidProperties =
        {
            "HIID.EIMAcousticalModelKey.EarPiece",
            "HIID.EIMAcousticalModelKey.Hook",
            "HIID.EIMAcousticalModelKey.Tubing",
            "HIID.EIMAcousticalModelKey.Vent",
            "HIID.EIMAcousticalModelKey.AttachmentMethod"
        };


        /// <summary>
        /// Fixed numeric ids for the HIPC entity types that convert to uint HIID properties rather
        /// than enumeration values.
        /// </summary>
        internal static readonly Dictionary<string, uint> EpdsUids = new Dictionary<string, uint>()
        {
            { "HIPC.GenericModel", 16 },
            { "HIPC.InternalInstrumentModel", 2693 },
            { "HIPC.InternalInstrumentBrand", 2699 },
            { "HIPC.HardwarePlatform", 1841 },
            { "HIPC.Style", 31 }
        };

    }
}
