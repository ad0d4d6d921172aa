namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
   using Galmeria.Phoenix.Application.ApplicationCore;

    /// <summary>
    /// Network test complete event
    /// </summary>
    public class NetworkAddressTestCompletedEvent : PhoenixEvent<NetworkAddressTestCompletedEvent>
    {
        /// <summary>
        /// Gets or sets the address or host name which was being verified, 
        /// and should be used as a key to determine the result.
        /// </summary>
        public string AddressOrHostname { get; set; }
    }
}
