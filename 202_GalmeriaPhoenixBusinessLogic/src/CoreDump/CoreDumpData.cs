using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.ChipService;
// using Galmeria.Phoenix.ChipContracts;

namespace Galmeria.Phoenix.BusinessLogic.CoreDump
{
    /// <summary>
    /// Immutable holder; the constructor stores its arguments without checking them, so null arrays
    /// or strings pass straight through.
    /// </summary>
    public class CoreDumpData
    {
        public CoreDumpData(
                            RawCoreDump[] coreDumps,
                            int esPlatformTargetUid, 
                            string hiidPropertiesSerialized)
        {
            CoreDumps = coreDumps;
            EsPlatformTargetUid = esPlatformTargetUid;
            HiidPropertiesSerialized = hiidPropertiesSerialized;
        }

        /// <summary>
        /// Requires polling IChip.GetCoreDumpsAsync with IDs of CoreDumps
        /// as we receive from the metadata function: <see cref="CoreDumpMetadata.IdsOfCoreDumps"/>
        /// </summary>
        public RawCoreDump[] CoreDumps { get; }
        public int EsPlatformTargetUid { get; }
        public string HiidPropertiesSerialized { get; }
    }

    /// <summary>
    /// The data here could be consumed in a single route, since no additional polling is required
    /// for each metadata field.
    /// The CoreDumpData requires that the WebService consumes ServiceRESTIds from the GetCoreDumpMetadata
    /// method, and supplies them to the following method: GetCoreDumpRestId
    /// </summary>
    public class CoreDumpMetadata
    {
        public CoreDumpMetadata(
            int latestCoreDumpId, 
            IEnumerable<int> coreDumpIds)
        {
            LatestCoreDumpIdFromHi = latestCoreDumpId;
            // Takes the highest id from the list, or 0 when the list is empty; for ids {3, 7, 5}
            // it is 7.
            LatestCoreDumpId = coreDumpIds.Any() ? coreDumpIds.Max() : 0;
            // Stores the sequence as given and does not copy it, so a lazy sequence is enumerated
            // again each time it is read.
            IdsOfCoreDumps = coreDumpIds;
            // Raised only when the list is not empty and its maximum differs from the value passed
            // in; for latest 9 and ids {3, 7} it is true, and for an empty list it is always
            // false.
            CoreDumpIdInconsistencyDetected = 
                coreDumpIds.Any() && latestCoreDumpId != coreDumpIds.Max();
        }

        /// <summary>
        /// Valid id, or 0.
        /// </summary>
        public int LatestCoreDumpId { get; }

        /// <summary>
        /// At least one ID, maybe more.
        /// </summary>
        public IEnumerable<int> IdsOfCoreDumps { get; }

        /// <summary>
        /// Indicates incoherent information about CoreDumps on ES and in CD.
        /// </summary>
        public bool CoreDumpIdInconsistencyDetected { get; }

        public int LatestCoreDumpIdFromHi { get; }
    }

    public class RawCoreDump
    {
        public RawCoreDump(
            int coreDumpId,
            byte[] rawCoreDump)
        {
            // An id of zero is accepted; only negative ids are rejected.
            if (coreDumpId < 0)
                throw new ArgumentOutOfRangeException(nameof(coreDumpId));

            if (rawCoreDump == null)
                throw new ArgumentNullException(nameof(rawCoreDump));

            CoreDumpId = coreDumpId;
            // Stored as Base64 text so the dump can be carried in string-based payloads; three raw
            // bytes become four characters.
            CoreDumpData = Convert.ToBase64String(rawCoreDump);
        }

        public int CoreDumpId { get; }

        public string CoreDumpData { get; }
    }
}
