/*
 * Request parameter that lists, for each serial number, the id of the last core dump already read.
 * A null or omitted list becomes an empty list, so LastReadCoreDumps is never null.
 */
namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.CoreDumps;

public sealed class GetCoreDumpsDataParameter
{
    public GetCoreDumpsDataParameter(IEnumerable<LastReadCoreDump>? lastReadCoreDumps = default)
        => LastReadCoreDumps = lastReadCoreDumps ?? new List<LastReadCoreDump>();

    public IEnumerable<LastReadCoreDump> LastReadCoreDumps { get; }

    public sealed class LastReadCoreDump
    {
        public LastReadCoreDump(string serialNumber, int coreDumpId)
        {
            SerialNumber = serialNumber;
            CoreDumpId = coreDumpId;
        }

        public string SerialNumber { get; }
        public int CoreDumpId { get; }
    }
}
