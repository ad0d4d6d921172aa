/*
 * Declares the wrapper over the analytics library. It covers one-time setup with configuration,
 * target country, optional telemetry data and logger, later changes of target country, and
 * tracking of any library event.
 */
using System.Collections.Generic;
using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;
using Galmeria.DataDriven.Analytics.Base;
using Galmeria.DataDriven.Analytics.Base.Logging;
using Galmeria.DataDriven.Analytics.Config;

namespace Syrora.OneApp.Lib.LogPoints.Core;

internal interface IAnalyticsWrapper
{
    void Initialize(AnalyticsConfiguration configuration, string targetCountry, Dictionary<string, string>? optionalTelemetryData = null, ILogger? logger = null);
    void ChangeTargetCountry(string targetCountry);
    void TrackEvent<TEvent>(TEvent @event) where TEvent : EventBase;
}
