/*
 * Null-tolerant helpers over AvailabilityContent: one reports whether either side has update data,
 * the other picks one side's data.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.Navigation.Context;

public static class AvailabilityContentExtensions
{
    public static bool IsUpdateAvailable(this AvailabilityContent? content) =>
        content?.LeftUpdateAvailableNetworkData is not null || content?.RightUpdateAvailableNetworkData is not null;

    public static UpdateAvailableNetworkData? GetBySide(this AvailabilityContent? content, Side side)
    {
        // Any side other than Left maps to the right data, and a null content gives null.
        return side switch
        {
            Side.Left => content?.LeftUpdateAvailableNetworkData,
            _ => content?.RightUpdateAvailableNetworkData
        };
    }
}
