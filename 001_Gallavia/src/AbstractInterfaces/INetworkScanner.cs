/*
 * Declares a scanner that searches an address range, optionally narrowed by a service filter
 * string, or a single address; each found server arrives through onFoundServer, and onDone carries
 * only the signal.
 */
using System;
using System.Collections.Generic;
using System.Net;
using Gallavia.Common;

namespace Gallavia.NetworkScanner
{
    public interface INetworkScanner
    {
        List<IService> getFilters();
        void onStart(IPAddress ipFrom, IPAddress ipTo, string servicefilter);
        void onStart(IPAddress ipFrom, IPAddress ipTo);
        void onStart(IPAddress ipAddress);
        void onCancel();
        List<IEquipment> getServerList();

        event EventHandler<IEquipment> onFoundServer;
        event EventHandler onDone;
    }
}
