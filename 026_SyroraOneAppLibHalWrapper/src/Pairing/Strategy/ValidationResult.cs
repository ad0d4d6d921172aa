/*
 * Success is 0, so an unassigned or default(ValidationResult) value reads as Success.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

public enum ValidationResult
{
    Success,
    Failed,
    FailedIncompleteRemoteFitting,
    Error
}
