/*
 * Contract for logging theme events, meaning the app theme, the OS theme and what triggered the
 * event, and screen entrances given as screen Types with a counter.
 */
using Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI.Models;
using System;

namespace Syrora.OneApp.Lib.LogPoints.Contracts.Features.UI;

public interface IUIEventLogger
{
    void LogThemeEvent(AppThemeType appThemeType, OsThemeType osThemeType, ThemeEventTriggerSource themeEventTriggerSource);

    void SendScreenEntranceEvent(Type current, Type previous, int entranceCounter);
}
