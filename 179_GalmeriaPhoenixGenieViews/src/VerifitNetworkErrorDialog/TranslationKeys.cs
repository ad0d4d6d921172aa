namespace Galmeria.Phoenix.GenieViews.VerifitNetworkErrorDialog
{
    // The label keys of the Verifit address type choice (header, host name, IPv4 address), named by their member names.
    internal static class TranslationKeys
    {
        internal const string VerifitAddressTypeHeader = "String.Verifit." + nameof(VerifitAddressTypeHeader);
        internal const string VerifitAddressTypeHostname = "String.Verifit." + nameof(VerifitAddressTypeHostname);
        internal const string VerifitAddressTypeIP4Address = "String.Verifit." + nameof(VerifitAddressTypeIP4Address);
    }
}
