/*
 * Checks whether one host name or address answers as a CLFS service and reports the outcome
 * through IDeviceCallback. TestNetworkAddressForDevice resolves the input to one IPv4 address,
 * stores it in the scanned* fields and starts the scanner. The onFoundServer and onDone handlers
 * wired in the constructor read those same fields later. A failure before the scan starts reports
 * completion at once, with no found callback.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Gallavia.Common;
using Gallavia.NetworkScanner;
using Galmeria.Phoenix.ApplicationService.LoggingService;

namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public class NetworkScannerApiAccessorState : INetworkScannerApiAccessorState, ILoggable
    {
        readonly INetworkScanner networkScanner;
        readonly IDeviceCallback deviceCallback;
        readonly INetworkScannerDnsWrapper dnsWrapper;

        /// <summary>
        /// Dns when the input had to be resolved, IPv4 for a literal address, and Unknown before a
        /// test or after an early failure.
        /// </summary>
        UriHostNameType scannedAddressType;
        IPAddress scannedIpAddress;
        string scannedHostnameOrAddress;

        public ILogging Logging { get; }

        public NetworkScannerApiAccessorState(IDeviceCallback deviceCallback, INetworkScanner networkScanner, INetworkScannerDnsWrapper dnsWrapper, ILogging logging = null)
        {
            this.deviceCallback = deviceCallback;
            this.networkScanner = networkScanner;
            this.Logging = logging;
            this.networkScanner.onFoundServer += OnFoundServer;
            this.networkScanner.onDone += OnDone;
            this.dnsWrapper = dnsWrapper;

            ResetData();
        }

        /// <summary>
        /// Only IPv4 is accepted; an IPv6 literal such as ::1 maps to Unknown, which the caller
        /// treats as invalid.
        /// </summary>
        private UriHostNameType GetAddressTypeFromIP(IPAddress addr)
        {
            if (addr == null)
            {
                return UriHostNameType.Unknown;
            }
            if (addr.AddressFamily == AddressFamily.InterNetwork)
            {
                return UriHostNameType.IPv4;
            }
            return UriHostNameType.Unknown;
        }

        void ResetData()
        {
            scannedAddressType = UriHostNameType.Unknown;
            scannedIpAddress = null;
            scannedHostnameOrAddress = null;
        }

        /// <summary>
        /// Start the server scanner operation.
        /// 
        /// The scanner provides it's results through the onDone and onFoundServer events.
        /// </summary>
        public void TestNetworkAddressForDevice(string hostnameOrAddress)
        {
            try
            {
                ResetData();

                scannedHostnameOrAddress = hostnameOrAddress;

                if (string.IsNullOrEmpty(hostnameOrAddress))
                {
                    // This is caught below, so an empty input ends in a completion callback with
                    // Unknown rather than reaching the caller.
                    throw new ArgumentNullException(nameof(hostnameOrAddress));
                }

                string hostnameOrAddressLow = hostnameOrAddress.ToLower();
                if (!IPAddress.TryParse(hostnameOrAddressLow, out scannedIpAddress))
                {
                    try
                    {
                        // Only the first resolved address is scanned; if resolution throws or
                        // returns no addresses, the type stays Unknown and the rethrow reaches the
                        // outer catch.
                        scannedIpAddress = dnsWrapper.GetHostAddresses(hostnameOrAddressLow)[0];
                        scannedAddressType = UriHostNameType.Dns;
                    }
                    catch (Exception)
                    {
                        this.Log().Warn(FormattableString.Invariant($"CLFS device couldn't be found by host name or IP address: {hostnameOrAddressLow}"));
                        throw;
                    }
                }
                else
                {
                    scannedAddressType = GetAddressTypeFromIP(scannedIpAddress);
                    if (scannedAddressType == UriHostNameType.Unknown)
                    {
                        throw new ArgumentException("invalid type of IP address hostnameOrAddress");
                    }
                }

                // The same address goes in as both arguments; results arrive later through
                // OnFoundServer and OnDone.
                networkScanner.onStart(scannedIpAddress, scannedIpAddress);
                this.Log().Info(FormattableString.Invariant($"Searching Verifit device using hostname or IP address: {hostnameOrAddress} at IP {scannedIpAddress.ToString()}"));
            }
            catch (Exception e)
            {
                this.Log().Error(FormattableString.Invariant($"Searching Verifit device failed to run using hostname or IP address: {hostnameOrAddress};"), e);
                // Completion is reported with the type recorded so far, so a failure inside
                // onStart still carries IPv4 or Dns.
                deviceCallback.NetworkAddressTestCompleted(scannedAddressType, scannedHostnameOrAddress);
            }
        }

        void OnFoundServerHostnameOrAddress(IEquipment e)
        {
            // Static Equals compares IPAddress values and copes with a null on either side;
            // servers at other addresses are ignored.
            if (Equals(e.ipaddress, scannedIpAddress))
            {
                IPHostEntry hostInfo = new IPHostEntry();
                hostInfo.AddressList = new[] { scannedIpAddress };
                // The host name is filled only for DNS input, since for a literal address the
                // input already is the address.
                if (scannedAddressType == UriHostNameType.Dns)
                {
                    hostInfo.HostName = scannedHostnameOrAddress;
                }
                deviceCallback.NetworkAddressTestDeviceFound(scannedAddressType, scannedHostnameOrAddress, hostInfo);
            }
        }

        void OnFoundServer(object sender, IEquipment e)
        {
            try
            {
                // Only CLFS services are of interest
                if (e.service.symbol != "clfs")
                {
                    return;
                }

                OnFoundServerHostnameOrAddress(e);

                this.Log().Info(FormattableString.Invariant($"{nameof(OnFoundServer)} Verifit device found using IP address: {e.ipaddress.ToString()}"));
            }
            catch (Exception)
            {
                // Exceptions here, such as missing service data on the event, are logged and not
                // rethrown to the scanner.
                this.Log().Error(FormattableString.Invariant($"{nameof(OnFoundServer)} Unexpected error while parsing output"));
            }
        }

        void OnDone(object sender, EventArgs e)
        {
            // Completion is reported for every finished scan, whether or not a matching device was
            // found.
            deviceCallback.NetworkAddressTestCompleted(scannedAddressType, scannedHostnameOrAddress);
        }
    }
}
