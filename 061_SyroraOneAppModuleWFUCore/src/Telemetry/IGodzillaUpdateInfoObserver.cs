/*
 * One observer for update status, error and progress events.
 */
using System;
using Syrora.OneApp.Lib.Hal.Wfu.Contracts.UpdateInfo;
namespace Syrora.OneApp.Module.WFU.Core.Telemetry;

public interface IGodzillaUpdateInfoObserver : IObserver<UpdateStatusInfo>, IObserver<UpdateErrorInfo>, IObserver<UpdateProgressInfo>
{
    /// <summary>
    /// Redeclaring these with new keeps calls through this interface from being ambiguous among the
    /// three inherited IObserver versions.
    /// </summary>
    new void OnError(Exception error);

    new void OnCompleted();
}
