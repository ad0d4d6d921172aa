/*
 * Holds update availability results per side: left and right network data are saved and cleared
 * separately or together, and GetData returns them as AvailabilityContent.
 */
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
namespace Syrora.OneApp.Module.WFU.Core.UpdateAvailability;

public interface IUpdateAvailabilityDataHolder
{
    void SaveLeftData(UpdateAvailableNetworkData hiData);

    void SaveRightData(UpdateAvailableNetworkData hiData);

    AvailabilityContent GetData();

    void ClearData();

    void ClearLeftData();

    void ClearRightData();
}
