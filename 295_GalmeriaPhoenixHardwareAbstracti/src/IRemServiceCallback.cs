/*
 * In-process counterpart of IRemSystemCallback. It has no session id and no RemSessionOpened, and
 * it carries no WCF contract attributes. ProbeGuideStatus takes status before side here, which is
 * the reverse of the WCF version.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;

public interface IRemServiceCallback
{
    void RemActivityStatusChanged(RemActivityState remActivityState);

    void RemSystemStatusChanged(RemSystemState remSystemState);

    void ErrorOccurred(RemErrorDescriptor remErrorDescriptor);

    void StoreDataCompleted(bool isSuccess);

    void RemCapabilityStatusChanged(RemCapability capability, RemCapabilityValue value);

    void PrescriptionDataRequested();

    void TargetRequested(RequestTargetInfo targetInfo);

    void ProbeGuideClosed();

    void ProbeGuideStaleData();

    void ProbeGuideStatus(ProbeGuideStatus status, StrictSide? side);

    void ProbeGuideValue(double distance, bool isPlacementCorrect);
}
