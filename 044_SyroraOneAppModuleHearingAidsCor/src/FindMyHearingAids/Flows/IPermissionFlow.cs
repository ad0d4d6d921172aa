/*
 * Starts a permission flow that reports its completion through the given handler.
 */
namespace Syrora.OneApp.Module.HearingAids.Core.FindMyHearingAids.Flows;

public interface IPermissionFlow
{
    Task StartFlow(PermissionFlowCompleteHandler completeHandler);
}
