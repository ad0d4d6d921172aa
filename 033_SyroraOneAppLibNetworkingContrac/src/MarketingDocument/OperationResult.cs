/*
 * Five outcome codes covering no internet, service unavailable, I/O error, browser-open failure
 * and success.
 */
namespace Syrora.OneApp.Lib.Networking.Contracts.MarketingDocument;

public enum OperationResult
{
    NoInternet,
    ServiceNotAvailable,
    IOError,
    Success,
    BrowserOpenError
}
