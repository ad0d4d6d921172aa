/*
 * Sends one telemetry request, with RequestType naming which kind of update event it reports.
 */
using System.Threading.Tasks;
using Syrora.OneApp.Module.WFU.Core.Telemetry.Model;
namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

public interface ITelemetryRequestSender
{
    Task SendRequestAsync(RequestType requestType, UpdateTelemetryRequest telemetryRequest);
}
