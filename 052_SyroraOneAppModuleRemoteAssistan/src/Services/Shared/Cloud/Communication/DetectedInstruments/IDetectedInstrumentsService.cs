/*
 * Declares an asynchronous send of a local instrument-detection outcome, given as a
 * LocalDetectionResult value.
 */
using System.Threading.Tasks;

using Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Contracts.HearingInstruments;

namespace Syrora.OneApp.Module.RemoteAssistance.Core.Services.Shared.Cloud.Communication.DetectedInstruments;

internal interface IDetectedInstrumentsService
{
    Task SendLocalDetectionResultAsync(LocalDetectionResult detectionResult);
}
