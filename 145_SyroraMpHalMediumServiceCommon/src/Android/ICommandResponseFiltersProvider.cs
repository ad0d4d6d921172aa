/*
 * Supplies, asynchronously and per device address, the command response filters and the
 * characteristic and connection-state observers; Cleanup is synchronous.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Syrora.MpHal.MediumService.Common.Android;

public interface ICommandResponseFiltersProvider
{
    Task<IEnumerable<OperationExecutor.CommandResponseFilters.ICommandResponseFilter>> GetOrCreateAsync(string deviceAddress);
    Task<OperationExecutor.ICharacteristicObserver> GetCharacteristicObserverAsync(string deviceAddress);
    Task<OperationExecutor.IConnectionStateObserver> GetConnectionStateObserverAsync(string deviceAddress);
    void Cleanup();
}
