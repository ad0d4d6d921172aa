namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

/// <summary>
/// Tells whether the configured address is an IPv4 literal or a hostname that has to be resolved.
/// </summary>
public enum NetworkAddressType
{
    IPv4,
    Hostname,
    // The Verifit network error dialog (and 179's Verifit view) name the IPv4 literal so
    IpAddress = IPv4,
    // 179 VerifitConfiguratorViewModel reads the IP-address preference path for it, the hostname path otherwise
    IP = IPv4,
}
