/*
 * A map pin that carries its badge image and a HiDetails record for the hearing aid it marks.
 */
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Maps;
using Microsoft.Maui.Devices.Sensors;

namespace Syrora.OneApp.Module.HearingAids.UI.FindMyHearingAids.Map;

public class HaMapPin : Pin
{
    public ImageSource LocalisationBadge { get; set; }

    public HiDetails HiDetails { get; private set; }

    public HaMapPin(Side side, Location position, string label, HAOnMapConnectionState state, DateTime? timeStamp,
        ImageSource localisationBadge)
        : base()
    {
        Location = position;
        Label = label;
        // HiDetails is rebuilt from the given position, so it holds the pin's own coordinates
        // rather than those of any source record; longitude is passed before latitude.
        HiDetails = new HiDetails(side, state, position.Longitude, position.Latitude, timeStamp);
        LocalisationBadge = localisationBadge;
    }
}
