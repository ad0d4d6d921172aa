/*
 * Prepares an update for one hearing instrument from the availability content, cancellable through
 * the token, and returns which Side it concerns together with the HiUpdateData to use.
 */
using System.Threading;
using System.Threading.Tasks;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Module.WFU.Core.Navigation.Context;
using Syrora.OneApp.Module.WFU.Core.UpdateAvailability.AvailableData;
using Syrora.OneApp.Lib.InternalFramework;
namespace Syrora.OneApp.Module.WFU.Core.UpdatePreparation;

public interface IUpdatePreparationWorker
{
    Task<(Side side, HiUpdateData updateData)> PrepareUpdateAsync(IHearingInstrument instrument,
        AvailabilityContent content, CancellationToken token);
}
