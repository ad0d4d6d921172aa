/*
 * Contract for logging watch app installation, watch availability, and watch actions named by a
 * free-form actionType string.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.WatchIntegration.Models;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.WatchIntegration;

public interface IWatchIntegrationEventLogger
{
    void LogWatchAppInstalledEvent();

    void LogWatchAvailableEvent();

    void LogWatchActionEvent(string actionType);
}
