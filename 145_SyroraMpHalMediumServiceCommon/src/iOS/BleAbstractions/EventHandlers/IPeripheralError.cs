/*
 * An error with a code, a message and a domain, where IsSuccess marks a result that is not an
 * error.
 */
namespace Syrora.MpHal.MediumService.Common.iOS.BleAbstractions.EventHandlers;

public interface IPeripheralError
{
    int Code { get; }
    string Message { get; }
    ErrorDomain ErrorDomain { get; }
    bool IsSuccess { get; }
}
