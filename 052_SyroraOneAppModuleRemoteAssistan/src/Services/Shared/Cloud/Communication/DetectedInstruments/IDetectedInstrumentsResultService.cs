/*
 * Declares a single Start call for a detected-instruments result service.
 */
namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.DetectedInstruments;

internal interface IDetectedInstrumentsResultService
{
    void Start();
}
