using Syrora.OneApp.Lib.LogPoints.Core.BaseEvents;

namespace Syrora.OneApp.Lib.LogPoints;

/// <summary>
/// Interface for sending Godzilla data dictionary event
/// </summary>
internal interface IDataEventAnalytics
{
    /// <summary>
    /// Sends <see cref="OneAppBaseEvent"/>.
    /// </summary>
    /// <param name="oneAppBaseEvent">Instance of <see cref="OneAppBaseEvent"/>.</param>
    void TrackEvent(OneAppBaseEvent oneAppBaseEvent);
}
