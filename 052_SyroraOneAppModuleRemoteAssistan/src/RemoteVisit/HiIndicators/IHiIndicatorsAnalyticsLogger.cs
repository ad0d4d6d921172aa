namespace Syrora.OneApp.Module.RemoteAssistance.Core.RemoteVisit.HiIndicators;

/// <summary>
/// Logs the hearing aids' connection and upload results of a remote visit from the indicator changes, while it lives.
/// </summary>
internal interface IHiIndicatorsAnalyticsLogger
{
}
