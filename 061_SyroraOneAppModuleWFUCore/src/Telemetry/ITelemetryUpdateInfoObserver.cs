/*
 * Observes update status and error events and is handed update data wrapped in HiData through
 * UpdateContent.
 */
using System;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

public interface ITelemetryUpdateInfoObserver : IObserver<UpdateStatusInfo>, IObserver<UpdateErrorInfo>
{
    void UpdateContent(HiData<HiUpdateData> updateContent);

    /// <summary>
    /// new keeps calls through this interface from being ambiguous between the two IObserver bases.
    /// </summary>
    new void OnError(Exception error);
    new void OnCompleted();
}
