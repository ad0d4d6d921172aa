/*
 * Hands out channel ids to ports round robin and remembers each assignment, so a port that asks
 * again gets the same id until it is released. A single lock guards the mapping table and the
 * next-index cursor together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Syrora.MpHal.ChipService
{
    public class ChannelSelector
    {
        private readonly string[] availableChannelIds;
        private readonly Dictionary<string, string> portChannelMappings = new Dictionary<string, string>();

        /// <summary>
        /// Index of the next id to give out; it wraps to zero after the last id and is not moved
        /// back by releases. With ids X, Y, Z, ports A, B, C, D receive X, Y, Z, X, so D shares an
        /// id with A.
        /// </summary>
        private int firstAvailableChannelIdIndex;
        private readonly object mappingLock = new object();

        internal ChannelSelector(IEnumerable<string> channelIds)
        {
            availableChannelIds = channelIds.ToArray();
        }

        internal string ObtainChannelId(string port)
        {
            if (String.IsNullOrEmpty(port))
            {
                throw new ArgumentException("Port is not specified.", nameof(port));
            }

            lock (this.mappingLock)
            {
                string result;
                if (portChannelMappings.TryGetValue(port, out result))
                {
                    return result;
                }

                // With no channel ids configured, this indexing throws IndexOutOfRangeException.
                result = availableChannelIds[firstAvailableChannelIdIndex];
                this.firstAvailableChannelIdIndex++;
                if (firstAvailableChannelIdIndex >= availableChannelIds.Length)
                {
                    this.firstAvailableChannelIdIndex = 0;
                }

                portChannelMappings[port] = result;

                return result;
            }
        }

        internal void ReleaseChannelId(string port)
        {
            // Forgets the port's mapping, so its next request draws a new id from the cursor; a
            // port that was never mapped is ignored.
            lock (this.mappingLock)
            {
                portChannelMappings.Remove(port);
            }
        }
    }
}
