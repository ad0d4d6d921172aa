using System;
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService
{
    /// <summary>
    /// This class handles one active connection to a wireless client.
    /// </summary>
    internal class WirelessConnectivityBehaviour : ConnectivityBehaviour
    {
        public WirelessConnectivityBehaviour()
        {
        }

        internal override Task<Guid> ReadUpdateIdAsync()
        {
            // Wireless links never read an update id and always report Guid.Empty.
            return Task.FromResult(Guid.Empty);
        }
    }
}
