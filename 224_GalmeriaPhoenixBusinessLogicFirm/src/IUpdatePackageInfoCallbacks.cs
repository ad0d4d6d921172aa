/*
 * Receives a package-info request's status and its optional payload of type T.
 */
namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeDataEngineInterface;

public interface IUpdatePackageInfoCallbacks<T>
{
    void GetAvailableUpdatePackageInfoRequestStatusChanged(CloudResponseStatus status, T? responsePayload);
}
