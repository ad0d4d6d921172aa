using Syrora.OneApp.Lib.LogPoints.Features.MobileDevice.Models;

namespace Syrora.OneApp.Lib.LogPoints.Features.MobileDevice;

/// <summary>
/// Tells whether a performance event may be sent, by the action types the app capability lists.
/// </summary>
internal interface IApplicationPerformanceEventValidator
{
    Task<bool> Validate(ApplicationPerformanceEvent performanceEvent);
}
