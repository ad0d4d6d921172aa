/*
 * Receives the V1 engine's outcomes. Each method pairs a CloudResponseStatus with one request
 * kind's payload: a package, an update UID string, or identification data, where the nullable
 * payloads may be absent.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;

using UpgradeSession;

public interface IFirmwareUpgradeDataProviderCallbacks
{
	void UpdatePackageRequestStatusChanged(CloudResponseStatus status, FirmwareUpdatePackage? package);
	void RegisterUpdateStartedRequestStatusChanged(CloudResponseStatus status, string updateUid);
	void RegisterUpdateEndedRequestStatusChanged(CloudResponseStatus status, string updateUid);
	void RegisterUpdateFailedRequestStatusChanged(CloudResponseStatus status, string updateUid);
	void GetUpdateInformationRequestStatusChanged(CloudResponseStatus status, UpdatePackageIdentificationData? identificationData);
}
