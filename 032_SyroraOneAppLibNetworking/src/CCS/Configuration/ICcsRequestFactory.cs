/*
 * Builds the CapabilityRequestDto body for a capability download.
 */
namespace Syrora.OneApp.Lib.Networking.CCS.Configuration;

internal interface ICcsRequestFactory
{
    CapabilityRequestDto CreateRequest();
}
