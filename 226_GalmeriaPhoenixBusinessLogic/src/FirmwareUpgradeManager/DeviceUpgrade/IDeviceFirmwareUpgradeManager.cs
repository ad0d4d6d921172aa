/*
 * One-way operations for a device upgrade session: start and stop detection, and upload firmware
 * for an integer serial number. None of them return anything.
 */
using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.DeviceUpgrade {
    [ServiceContract]
    public interface IDeviceFirmwareUpgradeManager {
        [OperationContract(IsOneWay = true)]
    void StartDetecting(string deviceUpgradeSessionId);

    [OperationContract(IsOneWay = true)]
    void StopDetecting(string deviceUpgradeSessionId);

    [OperationContract(IsOneWay = true)]
    void UploadCosmosDeviceFirmware(string deviceUpgradeSessionId, int serialNumber);
    }
}
