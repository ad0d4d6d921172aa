/*
 * Holds the fixed HIPC and HIID names used by the configuration conversion. It covers acoustic
 * part names in both vocabularies, a name-to-number table, single property names and the "None"
 * variant of each acoustic part. Every member is a literal, and nothing here is computed.
 */
using System.Collections.Generic;

namespace Syrora.MpConfig
{
    internal static class HipcModelConstants
    {
        internal static readonly string[] AllAcousticsHipcProperties =  { "HIPC.Earpiece", "HIPC.Hook", "HIPC.Vent", "HIPC.Tubing", "HIPC.AttachmentMethod" };

        /// <summary>
        /// Names the same five acoustic parts as the HIPC array above, but Vent and Tubing sit in
        /// swapped positions, so one index does not select the same part in both arrays.
        /// </summary>
        internal static readonly string[] AllAcousticsHiidProperties =
        {
            "HIID.EIMAcousticalModelKey.EarPiece",
            "HIID.EIMAcousticalModelKey.Hook",
            "HIID.EIMAcousticalModelKey.Tubing",
            "HIID.EIMAcousticalModelKey.Vent",
            "HIID.EIMAcousticalModelKey.AttachmentMethod"
        };


        /// <summary>
        /// The keys match the five entity types that HipcToHiidConversion resolves to numeric HIID
        /// values instead of enumeration values. These numbers are fixed here rather than read from
        /// a document.
        /// </summary>
        internal static readonly Dictionary<string, uint> EpdsUids = new Dictionary<string, uint>()
        {
            { "HIPC.GenericModel", 16 },
            { "HIPC.InternalInstrumentModel", 2693 },
            { "HIPC.InternalInstrumentBrand", 2699 },
            { "HIPC.HardwarePlatform", 1841 },
            { "HIPC.Style", 31 }
        };

        internal const string ReleasePackageVersion = "ReleasePackageVersion";
        internal const string HardwarePlatformValueProperty = "HIPC.HardwarePlatform";
        internal const string StyleValueProperty = "HIPC.Style";
        internal const string StyleCategory = "HIPC.StyleCategory";
        internal const string FittingLevelVariation = "HIPC.FittingLevel";
        internal const string TelecoilValueProperty = "HIPC.Telecoil";
        internal const string RemovableSpeakerYes = "HIPC.RemovableSpeaker.Yes";

        internal const string EarpieceValueProperty = "HIPC.Earpiece";
        internal const string HookValueProperty = "HIPC.Hook";
        internal const string VentValueProperty = "HIPC.Vent";
        internal const string TubingValueProperty = "HIPC.Tubing";
        internal const string AttachmentMethodValueProperty = "HIPC.AttachmentMethod";

        /// <summary>
        /// Each "None" variant is its property name followed by ".None".
        /// </summary>
        internal const string NoneEarpiece = "HIPC.Earpiece.None";
        internal const string NoneHook = "HIPC.Hook.None";
        internal const string NoneVent = "HIPC.Vent.None";
        internal const string NoneTube = "HIPC.Tubing.None";
        internal const string NoneAttachmentMethod = "HIPC.AttachmentMethod.None";

    }
}
