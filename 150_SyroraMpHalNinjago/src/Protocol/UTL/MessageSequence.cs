/*
 * Holds the ordered fragments of one message. The sequence is either built from an outgoing
 * message by splitting its content to fit a transport MTU, or filled part by part from received
 * fragments. The add methods enforce the order header, data, trailer. A header must come first
 * except for events, no part may follow one flagged EndMessage, and trailers only follow a part
 * flagged EndFragment. Once the last part carries EndMessage, ToMessage joins all payloads back
 * into one message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal class MessageSequence : IEnumerable<MessagePart>
{
    private readonly IList<MessagePart> messageParts = new List<MessagePart>();

    public MessageSequence()
    {
    }

    public MessageSequence(UtlMessage message, int transportMtu)
    {
        // A header part spends 4 bytes on framing and a data part 3, so with an MTU of 20 the
        // header carries up to 16 content bytes and each data part up to 17.
        int maxFirstMessageSize = transportMtu - MessagePart.HeaderFrameLength;
        int maxSubsequentMessageSize = transportMtu - MessagePart.DataFrameLength;

        var dataReader = new ByteBuffer(message.Content);
        var header = new MessagePart(FrameType.Header, MessageType.Request, MessageFlags.EndFragment)
        {
            Code = (byte)message.Code,
            ServiceHandle = (byte)message.ServiceHandle,
            Identifier = (byte)message.Identifier,
            Payload = dataReader.GetBytes(maxFirstMessageSize)
        };
        this.AddHeader(header);

        // Checked after the header took its share, so the limit applies to the content left for
        // data parts.
        if (dataReader.Remaining > UInt16.MaxValue)
        {
            throw new InvalidOperationException($"Cannot send messages larger that {UInt16.MaxValue}. Actual size: {dataReader.Remaining}");
        }

        // Example: 33 content bytes with an MTU of 20 give a header with 16 bytes and one data
        // part with 17.
        while (dataReader.Remaining > 0)
        {
            var data = new MessagePart(FrameType.Data, MessageType.Request, MessageFlags.None)
            {
                Code = (byte)message.Code,
                ServiceHandle = (byte)message.ServiceHandle,
                Identifier = (byte)message.Identifier,
                Payload = dataReader.GetBytes(maxSubsequentMessageSize)
            };
            this.AddData(data);
        }

        // The last part built, header or data, gets EndFragment and EndMessage, so Final becomes
        // true.
        this.FinalizeMessage();
    }

    /// <summary>
    /// False for an empty sequence.
    /// </summary>
    public bool Final => this.messageParts.LastOrDefault()?.Flags.HasFlag(MessageFlags.EndMessage) ?? false;

    private void AddHeader(MessagePart header)
    {
        if (header.FrameType != FrameType.Header)
        {
            throw new ArgumentException($"Wrong {nameof(MessagePart.FrameType)}: {header.FrameType}", nameof(header));
        }

        // A header is only valid as the very first part; a second header throws.
        if (this.messageParts.Any())
        {
            throw new InvalidOperationException(
                $"Message already contains fragments {string.Join(",", this.messageParts.Select(m => m + " - " + m.Flags))}. New fragment identifier: {header.Identifier}-{header.Flags}");
        }

        this.messageParts.Add(header);
    }

    private void AddData(MessagePart data)
    {
        if (data.FrameType != FrameType.Data)
        {
            throw new ArgumentException($"Wrong {nameof(MessagePart.FrameType)}: {data.FrameType}", nameof(data));
        }

        var lastMessagePart = this.messageParts.LastOrDefault();
        // Only events may start without a header.
        if (lastMessagePart == null && data.MessageType != MessageType.Event)
        {
            throw new ArgumentException("A header must be added for all message types except events", nameof(data));
        }

        if (this.Final)
        {
            throw new ArgumentException("Message has been finalized, e.g. previous fragment is has flag = EndMessage", nameof(data));
        }

        // Data after a data part that closed its fragment is rejected. Data right after a header
        // passes even though the header built in the constructor has EndFragment set, because the
        // frame types differ.
        if (lastMessagePart != null && lastMessagePart.FrameType == data.FrameType && lastMessagePart.Flags.HasFlag(MessageFlags.EndFragment))
        {
            throw new ArgumentException("Fragment has been finalized, e.g. previous fragment is has flag = EndFragment", nameof(data));
        }

        this.messageParts.Add(data);
    }

    private void AddTrailer(MessagePart data)
    {
        if (data.FrameType != FrameType.Trailer)
        {
            throw new ArgumentException($"Expected {nameof(MessagePart.FrameType)}: {FrameType.Trailer}, actual: {data.FrameType}", nameof(data));
        }

        var lastMessagePart = this.messageParts.LastOrDefault();
        if (lastMessagePart == null && data.MessageType != MessageType.Event)
        {
            throw new ArgumentException("A header must be added for all message types except events", nameof(data));
        }

        // A trailer needs the part before it to have closed its fragment.
        if (lastMessagePart != null && !lastMessagePart.Flags.HasFlag(MessageFlags.EndFragment))
        {
            throw new ArgumentException($"Trailers can only be added if previous fragment has the {Enum.GetName(typeof(MessageFlags), MessageFlags.EndFragment)}", nameof(data));
        }

        if (this.Final)
        {
            throw new ArgumentException("Message has been finalized, e.g. previous fragment is has flag = EndMessage", nameof(data));
        }

        this.messageParts.Add(data);
    }

    public void AddPart(MessagePart part)
    {
        switch (part.FrameType)
        {
            case FrameType.Header:
                this.AddHeader(part);
                break;
            case FrameType.Data:
                this.AddData(part);
                break;
            case FrameType.Trailer:
                this.AddTrailer(part);
                break;
            default:
                throw new ArgumentException("Unknown type");
        }
    }

    public UtlMessage ToMessage()
    {
        if (this.Final == false)
        {
            throw new InvalidOperationException("The message is not yet finalized!");
        }

        var first = this.messageParts[0];
        // ServiceHandle and Identifier always come from the first part; only Code can be taken
        // from a trailer.
        var lastTrailer = this.LastOrDefault(m => m.FrameType == FrameType.Trailer);

        // Payloads of every part, trailers included, are concatenated in order.
        var aggregated = this.messageParts.SelectMany(p => p.Payload!).ToArray();

        var message = new UtlMessage
        {
            // Trailer might contain error-code
            Code = lastTrailer?.Code ?? first.Code,
            ServiceHandle = first.ServiceHandle,
            Identifier = first.Identifier,
            Content = aggregated
        };

        return message;
    }

    public IEnumerator<MessagePart> GetEnumerator()
    {
        return this.messageParts.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    private void FinalizeMessage()
    {
        if (this.messageParts.Count == 0)
        {
            throw new InvalidOperationException($"The UTL message is empty");
        }

        // Flags are ORed in, so flags already set, such as the header's EndFragment, are kept.
        var lastMessagePart = this.messageParts[^1];
        lastMessagePart.Flags |= MessageFlags.EndFragment;
        lastMessagePart.Flags |= MessageFlags.EndMessage;
    }

    public void Clear()
    {
        // Empties the sequence so it can collect a new message; Final is then false.
        this.messageParts.Clear();
    }
}
