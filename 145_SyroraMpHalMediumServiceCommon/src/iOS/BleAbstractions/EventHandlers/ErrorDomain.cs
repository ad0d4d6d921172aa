/*
 * Tells which constant set, CBAttError or CBError, an error Code belongs to.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;
public enum ErrorDomain
{
    Undefined = 0,
    CBAttError = 1,
    CBError = 2
}
