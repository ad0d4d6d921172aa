/*
 * Supplies the map's initial position asynchronously; the result may be null.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Location;

public interface IMapInitialPositionProvider
{
    Task<Microsoft.Maui.Devices.Sensors.Location?> GetInitialPosition();
}
