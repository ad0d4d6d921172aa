/*
 * Types for UTL events: UtlEventInfo names an event by service handle and event id,
 * UtlEventReceivedEventArgs splits a received payload into its sequence number and data, and
 * UtlEventSubscriptionOperation wraps raw subscription bytes so they can be sent like any
 * IUtlOperation, then reads the first-error index from the reply.
 */
using System;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Protocol.Aurora;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    public class UtlEventInfo
    {
        public UtlEventInfo(byte serviceHandle, byte eventId)
        {
            this.ServiceHandle = serviceHandle;
            this.EventId = eventId;
        }

        public byte ServiceHandle { get; }
        public byte EventId { get; }

        public override string ToString()
        {
            return $"ServiceHandle: {ServiceHandle}, EventId: {EventId}";
        }
    }

    public class UtlEventReceivedEventArgs : EventArgs
    {
        public UtlEventReceivedEventArgs(byte serviceHandle, byte eventId, byte[] payload)
        {
            ServiceHandle = serviceHandle;
            EventId = eventId;
            // 1st byte of the payload is always the sequence number
            SequenceNumber = payload[0];
            
            // A null or empty payload fails on the read above. Example: payload {7, 0x10, 0x20}
            // gives SequenceNumber 7 and Data {0x10, 0x20}; a one-byte payload leaves Data null,
            // which ToString reports as length 0.
            var dataLength = payload.Length - 1;
            if (dataLength > 0)
            {
                Data = new byte[dataLength];
                Array.Copy(payload, 1, Data, 0, dataLength);
            }
        }

        internal byte ServiceHandle { get; }
        public byte EventId { get; }
        public byte SequenceNumber { get; }

        public byte[] Data { get; }

        public override string ToString()
        {
            return $"ServiceId: {ServiceHandle}, Evt.Id: {EventId}, Seq.No: {SequenceNumber}, Payload length: {Data?.Length ?? 0}";
        }
    }

    public class UtlEventSubscriptionOperation : IUtlOperation
    {
        public UtlEventSubscriptionOperation(string name, byte code, byte[] eventInfo)
        {
            Name = name;
            Code = code;
            EventInfo = eventInfo;
            ServiceId = 0;
        }

        /// <summary>
        /// Set only by Decode; it stays 0 until a reply has been decoded.
        /// </summary>
        public byte IndexOfFirstError { get; private set; }
        public byte[] EventInfo { get; }

        public string Name { get; }
        public int Code { get; }
        public void Accept(IOperationVisitor visitor)
        {
            // visit is not called - hence the subscription is not performed within the scope of a tracked operation
        }

        public ExecutionResult Result { get; set; }
#pragma warning disable IDE1006 // Naming Styles // Need to match the signature of the IOperation interface
        public int ServiceId { get; }
#pragma warning restore IDE1006 // Naming Styles
        public byte[] Encode()
        {
            return Encode(null, null);
        }

        public byte[] Encode(ILogger logger, string operationName)
        {
            // The EventInfo array from the constructor is returned as it is, without a copy, and
            // the logger and name are not used.
            return EventInfo;
        }

        public void Decode(byte[] response)
        {
            // Only the first byte of the reply is read; an empty reply throws.
            IndexOfFirstError = response[0];
        }

        public void Decode(byte[] response, ILogger logger, string operationName)
        {
            Decode(response);
        }
    }
}
