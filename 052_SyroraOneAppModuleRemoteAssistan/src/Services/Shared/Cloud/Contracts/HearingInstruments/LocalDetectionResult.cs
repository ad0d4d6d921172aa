/*
 * Lists local detection outcomes; IncompleteInstruments is fixed at 4, not 3.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

public enum LocalDetectionResult
{
    Empty,
    Successful,
    DetectionFailed,
    IncompleteInstruments = 4
}
