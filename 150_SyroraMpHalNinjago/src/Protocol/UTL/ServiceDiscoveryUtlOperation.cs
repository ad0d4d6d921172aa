using System;
using System.Collections.Generic;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// Asks the instrument for its UTL services. It goes to service id 0 (handle 0) with an empty
/// request; each service in the answer takes 8 bytes: service id (32 bit), handle, version major,
/// version minor and status (0xFF = available).
/// </summary>
internal class ServiceDiscoveryUtlOperation : IUtlOperation
{
    internal const int DiscoveryCode = 0x01;
    internal const int ServiceEntrySize = 8;

    private UtlExecutionResult result = new UtlExecutionResult(LayerCode.Undefined, ErrorId.Undefined, "");

    public string Name => "ServiceDiscovery";

    public int ServiceId => 0;

    public int Code => DiscoveryCode;

    public IDictionary<int, ServiceInfo> Services { get; } = new Dictionary<int, ServiceInfo>();

    public UtlExecutionResult Result => result;

    ExecutionResult IOperation.Result
    {
        get => result;
        set => result = value as UtlExecutionResult ?? new UtlExecutionResult(value.LayerCode, value.ErrorId, value.Message);
    }

    public byte[] Encode() => Array.Empty<byte>();

    public byte[] Encode(ILogger logger, string operationName) => Encode();

    public void Decode(byte[] response) => Decode(response, null, null);

    public void Decode(byte[] response, ILogger logger, string operationName)
    {
        Services.Clear();
        if (!result.Success || response == null)
        {
            return;
        }

        var data = new ByteBuffer(response);
        while (data.Remaining >= ServiceEntrySize)
        {
            int id = (int)data.GetUInt32();
            byte handle = data.GetByte();
            var version = new Version(data.GetByte(), data.GetByte());
            byte status = data.GetByte();
            Services[id] = new ServiceInfo(id, handle, version, status);
        }

        logger?.Debug(() => $"{operationName}: {Services.Count} service(s) discovered.");
    }

    public void Accept(IOperationVisitor visitor)
    {
        // Discovery is run by the protocol itself; no visitor handles it.
    }
}
