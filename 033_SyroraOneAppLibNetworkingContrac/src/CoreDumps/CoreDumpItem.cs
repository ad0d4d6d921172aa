/*
 * Pairs an optional core dump id with its blob string; both are stored unchecked and cannot change
 * afterward.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.CoreDumps
{
    public sealed class CoreDumpItem
    {
        public CoreDumpItem(long? coreDumpId,
                            string coreDumpBlob)
        {
            this.CoreDumpId = coreDumpId;
            this.CoreDumpBlob = coreDumpBlob;
        }

        public long? CoreDumpId { get; }

        public string CoreDumpBlob { get; }
    }
}
