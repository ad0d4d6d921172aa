/*
 * Failure reasons carried by UriConverterException; NotAnAuracastUri also covers any wrapped
 * decoding error.
 */
namespace Syrora.OneApp.Module.RemoteControl.Core.Auracast.Uri
{
    public enum UriError
    {
        Unknown,
        NotAnAuracastUri,
        AddressPresentButAddressTypeMissing,
        MandatoryBroadcastNameMissing,
        DataTypeIssue,
        BroadcastCodeLengthIssue
    }
}
