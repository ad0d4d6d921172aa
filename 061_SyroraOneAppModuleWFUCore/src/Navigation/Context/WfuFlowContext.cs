/*
 * Mutable state for one run of the update flow, replaced at every start and read by the flow to
 * choose the next screen.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;

namespace Syrora.OneApp.Module.WFU.Core.Navigation.Context;

public class WfuFlowContext
{
    public bool IsUpdateRecovery { get; set; }
    public AvailabilityContent? AvailabilityContent { get; set; }
    public HiData<HiUpdateData?>? UpdateContent { get; set; }
    public UpdateResult? Result { get; set; }
    public bool AbandonRequested { get; set; }
    public bool ShouldSkipRecoveryWarning { get; set; }
}
