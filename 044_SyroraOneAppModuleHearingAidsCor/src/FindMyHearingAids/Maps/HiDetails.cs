/*
 * Holds what the map shows for one hearing instrument: side, connection state, location and an
 * optional timestamp.
 */
using System;
using Syrora.OneApp.Lib.InternalFramework;
using Microsoft.Maui.Devices.Sensors;

namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Maps;

using Location = Microsoft.Maui.Devices.Sensors.Location;

public sealed record HiDetails(Side Side, HAOnMapConnectionState State, Location Location, DateTime? TimeStamp)
{
    /// <summary>
    /// Takes longitude before latitude and swaps them for Location, which expects latitude first;
    /// for example, longitude 8.5 and latitude 47.4 give Location(47.4, 8.5).
    /// </summary>
    public HiDetails(Side side, HAOnMapConnectionState state, double longitude, double latitude, DateTime? timeStamp) : this(side, state, new Location(latitude, longitude), timeStamp)
    {
    }
}
