/*
 * Computes a map region that frames whichever hearing aids have details, centred on the middle of
 * their bounding box, or returns null when neither does.
 */
using System.Collections.Generic;
using System.Linq;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Microsoft.Maui.Maps;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids.Map;

public static class MapSpanCalculator
{
    public static MapSpan? CalculateMapSpan(HiDetails? leftHiDetails, HiDetails? rightHiDetails)
    {
        if (leftHiDetails is null && rightHiDetails is null) return null;
        List<HiDetails> HiDetailss = [];
        if (leftHiDetails is not null)
        {
            HiDetailss.Add(leftHiDetails);
        }
        if (rightHiDetails is not null)
        {
            HiDetailss.Add(rightHiDetails);
        }

        double minLat = HiDetailss.Min(hiDetails => hiDetails.Location.Latitude);
        double maxLat = HiDetailss.Max(hiDetails => hiDetails.Location.Latitude);
        double minLon = HiDetailss.Min(hiDetails => hiDetails.Location.Longitude);
        double maxLon = HiDetailss.Max(hiDetails => hiDetails.Location.Longitude);

        // The spread is padded by half and never drops below 0.005 degrees: aids at latitudes
        // 10.000 and 10.004 give 0.006, while a lone aid, with zero spread, gets 0.005.
        double latDelta = System.Math.Max(0.005, (maxLat - minLat) * 1.5);
        double lonDelta = System.Math.Max(0.005, (maxLon - minLon) * 1.5);

        return new MapSpan(new Microsoft.Maui.Devices.Sensors.Location((minLat + maxLat) / 2, (minLon + maxLon) / 2), latDelta, lonDelta);
    }
}
