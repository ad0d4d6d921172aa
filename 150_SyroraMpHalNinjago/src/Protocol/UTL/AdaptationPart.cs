using System;
using System.Collections;
using System.Collections.Generic;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    /// <summary>
    /// Object to represent a part of transmission in one transaction... 
    /// </summary>
    internal class AdaptationPart : IEnumerable<TransportPart>
    {
        private readonly List<TransportPart> transportParts = new();
        /// <summary>
        /// False until a part is added, so an empty part is never sent.
        /// </summary>
        public  bool                         HasData => transportParts.Count > 0;

        public void Add(TransportPart part)
        {
            transportParts.Add(part);
        }

        /// <summary>
        /// Parts are encoded in the order they were added, which is their order on the wire.
        /// </summary>
        public void Encode(ByteBuffer payload)
        {
            foreach (var part in transportParts)
            {
                part.Encode(payload);
            }
        }

        #region IEnumerable

        /// <summary>
        /// Returns an enumerator that iterates through the list.
        /// </summary>
        public IEnumerator<TransportPart> GetEnumerator()
        {
            return transportParts.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
