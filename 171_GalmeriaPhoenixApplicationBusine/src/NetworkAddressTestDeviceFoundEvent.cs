using System;
using System.Net;
using System.Net.NetworkInformation;
using Galmeria.Phoenix.Application.ApplicationCore;


namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Network address test device found event.
    /// </summary>
    public class NetworkAddressTestDeviceFoundEvent : PhoenixEvent<NetworkAddressTestDeviceFoundEvent>
    {
        /// <summary>
        /// Gets or sets the IP4 or IP6 address, or host name
        /// which was detected as a valid network device.
        /// </summary>
        public string AddressOrHostname { get; set; }

        /// <summary>
        /// Gets or sets the type of UriHostNameType of verified host name;
        /// one of IP4, IP6, IP46Both, Basic, or Dns
        /// </summary>
        public UriHostNameType HostNameType { get; set; }

        /// <summary>
        /// Gets or sets Domain Name System (DNS) host entry information.
        /// </summary>
        public IPHostEntry HostEntry { get; set; }
    }
}
