using System.Collections.Generic;

namespace Syrora.OneApp.Lib.Hal.Session.Contracts.UtlServices
{
    /// <summary>
    /// Contract (version 1.0) defining the get core dump service.
    /// </summary>
    public sealed class CoreDumpsServiceV1V0 : UtlService
    {
        /// <inheritdoc />
        public override string Name => "core_dump";

        /// <inheritdoc />
        public override Version Version => new Version(1, 0);

        /// <inheritdoc />
        public override bool Required => false;

        /// <value>
        /// A prefixed path for getting information about the available core dumps
        /// </value>
        public string GetCoreDumpInfo => GetContractPath(".get_core_dump_info");
        
        /// <value>
        /// A prefixed path for getting a core dump id
        /// </value>
        public string GetCoreDumpId => GetContractPath(".get_core_dump_id");
        
        /// <value>
        /// A prefixed path for getting a core dump data
        /// </value>
        public string GetCoreDumpData => GetContractPath(".get_core_dump_data");

        /// <inheritdoc />
        public override IReadOnlyList<string> Events => new List<string>();


        /// <summary>
        /// Keys to core dump data
        /// </summary>
        public static class CoreDumpDataKeys
        {
            /// <value>
            /// The key for the core dump id.
            /// </value>
            public const string CoreDumpId = "core_dump_id";

            /// <value>
            /// The key for length of core dump data to retrieved.
            /// </value>
            public const string Length = "length";

            /// <value>
            /// The key for offset in number of bytes of core dump data retrieved, from the beginning of the file.
            /// </value>
            public const string Offset = "offset";

            /// <value>
            /// The key for return data.
            /// </value>
            public const string CoreDumpData = "core_dump_data";
        }

        /// <summary>
        /// Keys to core dump id
        /// </summary>
        public static class CoreDumpIdKeys
        {
            /// <value>
            /// The key for position in order of number of available core dumps. 0 is the newest available, 1 the oldest.
            /// </value>
            public const string Position = "position";

            /// <value>
            /// The key for the core dump id.
            /// </value>
            public const string CoreDumpId = "core_dump_id";
        }

        /// <summary>
        /// Keys to core dump info
        /// </summary>
        public static class CoreDumpInfoKeys
        {
            /// <value>
            /// The key for the last count.
            /// </value>
            public const string LastCount = "last_count";

            /// <value>
            /// The key for the stored information about available core dumps.
            /// </value>
            public const string AvailableCoreDumps = "available_core_dumps";
        };
    }
}
