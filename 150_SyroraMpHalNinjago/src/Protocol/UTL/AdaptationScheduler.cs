/*
 * Splits a list of encoded message parts into transport parts and groups them into
 * AdaptationParts, each sized to the free space reported by the adaptationAvailable callback.
 * Schedule is a lazy iterator: nothing runs until enumeration starts, and the callback is asked
 * for fresh space whenever a group is full. The optional prelude goes only into the first group,
 * and IsFinal is set just before the last group is yielded.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Object for allocating task of transmitting command into multiple transport parts.
    /// </summary>
    internal class AdaptationScheduler
    {
        /// <summary>
        /// Smallest payload a fragment is started with, unless less than this remains.
        /// </summary>
        private const int MinimumFragmentPayloadSize = 4;

        private readonly IList<MessagePart>                 messageParts;
        private readonly Func<int, Task<int>>               adaptationAvailable;
        private          TransportPart?                     prelude;

        public AdaptationScheduler(IList<MessagePart> messageParts, Func<int, Task<int>> adaptationAvailable)
        {
            this.messageParts         = messageParts ?? throw new ArgumentException(null, nameof(messageParts));
            this.adaptationAvailable  = adaptationAvailable;
        }

        public bool IsFinal { get; private set; }

        public void AddPrelude(TransportPart prelude)
        {
            this.prelude = prelude;
        }

        /// <summary>
        /// The asynchronous callback is waited on synchronously, so the enumerating thread blocks
        /// each time space is requested.
        /// </summary>
        public IEnumerable<AdaptationPart> Schedule(CancellationToken cancellationToken)
        {
            // Get a worst-case estimate of available space of the next transmission
            var free = adaptationAvailable.Invoke(0).GetAwaiter().GetResult();

            var currentPart = new AdaptationPart();

            if (this.prelude is not null)
            {
                free -= this.prelude.Length;
                currentPart.Add(this.prelude);
            }

            var lastMessageId = int.MinValue;
            foreach (var messagePart in messageParts)
            {
                // Exit on cancellation, but finish the command if one part has been sent
                if(cancellationToken.IsCancellationRequested && lastMessageId != messagePart.Identifier)
                    break;
                // After cancellation, parts that share the previous part's identifier are still
                // scheduled, so a command already begun is completed.
                lastMessageId = messagePart.Identifier;

                var byteBuffer = new ByteBuffer(messagePart.Length);
                messagePart.Encode(byteBuffer);

                // Encode advanced the cursor, so it is rewound before the bytes are cut into
                // fragments.
                byteBuffer.Position = 0;

                TransportPart? transportPart = null;
                var isFirst = true;
                while (byteBuffer.Remaining > 0)
                {
                    // Only a message's first fragment can be first-of-many, which takes a 5-byte
                    // header that carries the total length; other fragments use 3. Example: a
                    // 30-byte message with 20 bytes free is first-of-many because 30 > 17, and
                    // needs 5 + 4 = 9 bytes to start.
                    var isOfMany = isFirst && IsOfMany(free, byteBuffer);
                    var headerLength = isOfMany ? 5 : 3;
                    var required = CalculateMinimumRequiredSize(headerLength, byteBuffer);
                    // When even the minimum does not fit, the filled group is yielded and the
                    // callback is asked for at least the required size.
                    if (free < required)
                    {
                        if (currentPart.HasData)
                        {
                            yield return currentPart;

                            currentPart = new AdaptationPart();
                        }

                        free = adaptationAvailable.Invoke(required).GetAwaiter().GetResult();
                        isOfMany = isFirst && IsOfMany(free, byteBuffer);
                    }

                    transportPart = new TransportPart(isFirst)
                    {
                        SourceMessagePart = messagePart
                    };
                    isFirst = false;

                    if (isOfMany)
                    {
                        transportPart.IsFirstOfMany = true;
                        transportPart.TotalLength = byteBuffer.Count;
                    }

                    transportPart.Payload = GetMaximumPayload(free, byteBuffer, transportPart);
                    // Free space is reduced by the whole part length, header included.
                    free -= transportPart.Length;
                    currentPart.Add(transportPart);
                }

                // No parts to send, error in the scheduling logic
                if (transportPart is null)
                {
                    // Reached only when a message part encoded to no bytes.
                    throw new InvalidOperationException("Message part is empty.");
                }

                // Mark last complete part as final transport part
                transportPart.Flags = TransportFlags.Final;
            }

            // Also reached after cancellation, so IsFinal means the last group was produced, not
            // that every part was scheduled.
            if (currentPart.HasData)
            {
                IsFinal = true;
                yield return currentPart;
            }
        }

        private static byte[] GetMaximumPayload(int free, ByteBuffer byteBuffer, TransportPart transportPart)
        {
            var maximumTransportable = Math.Min(free - transportPart.Length, byteBuffer.Remaining);
            return byteBuffer.GetBytes(maximumTransportable);
        }

        private static bool IsOfMany(int free, ByteBuffer byteBuffer)
        {
            return byteBuffer.Count > free - 3;
        }

        private static int CalculateMinimumRequiredSize(int headerLength, ByteBuffer byteBuffer)
        {
            return headerLength + (byteBuffer.Remaining < MinimumFragmentPayloadSize
                ? byteBuffer.Remaining
                : MinimumFragmentPayloadSize);
        }
    }
}
