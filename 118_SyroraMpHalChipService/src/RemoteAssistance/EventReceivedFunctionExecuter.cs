/*
 * Turns an "EventReceived" message into a publisher event. It decodes the Base64 payload,
 * deserializes the CBOR into a name-to-value dictionary, and raises the event with the service id,
 * event id and sequence number.
 */
namespace Syrora.MpHal.ChipService.RemoteAssistance;

using Syrora.MpHal.MetaxRuntimeModel.Cbor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

internal class EventReceivedFunctionExecuter : IFunctionExecuter<IRemoteAssistanceHcpPublisher>
{
    private readonly ICborSerializer cborSerializer;

    public EventReceivedFunctionExecuter(ICborSerializer cborSerializer)
    {
        this.cborSerializer = cborSerializer;
    }

    public string FunctionName { get; } = "EventReceived";

    public async Task<HalFunctionPackage?> ExecuteAsync(FunctionContext context, IRemoteAssistanceHcpPublisher parameter)
    {
        // Arguments are read by position, not type: service id, event id, sequence number, then
        // payload. A wrong type throws InvalidCastException.
        var serviceId = (IntFunctionArgument)context.Arguments[0];
        var eventId = (IntFunctionArgument)context.Arguments[1];
        var sequenceNumber = (IntFunctionArgument)context.Arguments[2];
        var encodedData = (StringFunctionArgument)context.Arguments[3];

        // Invalid Base64 throws FormatException before deserializing.
        var dataBytes = Convert.FromBase64String(encodedData.Value);
        IReadOnlyDictionary<string, object?>? arguments = await this.cborSerializer.DeserializeAsync(dataBytes).ConfigureAwait(false);

        // In the default unchecked context the byte casts keep only the low eight bits, so an
        // event id of 300 arrives as 44.
        parameter.RaiseEventReceived(context.Port, serviceId.Value, (byte)eventId.Value, (byte)sequenceNumber.Value, arguments);

        return null;
    }
}
