/*
 * Everything read in one counters dump for one side: product name, firmware, serial and service
 * versions, the counters header and the counter records. The constructor stores each argument
 * unchanged, so a lazy Counters sequence is enumerated again on each read.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Counters;

public sealed class RawCountersDump
{
    public RawCountersDump(
        Side side,
        string productName,
        string firmwareVersion,
        string serialNumber,
        RawCountersInfo countersInfo,
        IEnumerable<RawCounter> counters,
        Version serviceVersion)
    {
        Side = side;
        ProductName = productName;
        FirmwareVersion = firmwareVersion;
        SerialNumber = serialNumber;
        CountersInfo = countersInfo;
        Counters = counters;
        ServiceVersion = serviceVersion;
    }

    public Side Side { get; }
    public string ProductName { get; }
    public string FirmwareVersion { get; }
    public string SerialNumber { get; }
    public RawCountersInfo CountersInfo { get; }
    public IEnumerable<RawCounter> Counters { get; }
    public Version ServiceVersion { get; }
}
