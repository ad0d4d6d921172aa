namespace Galmeria.Phoenix.CommonUI.Support.Verifit;

/// <summary>
/// Tells whether the configured address is an IPv4 literal or a hostname that has to be resolved.
/// </summary>
public enum NetworkAddressType
{
    IPv4,
    Hostname,
}
