/*
 * Builds and caches, per device address, a list of command-response filters, and hands out that
 * list's connection-state and characteristic observers. Each list holds a characteristic-changed
 * filter, a connected-devices filter, a Bluetooth state tracker created with the adapter state
 * read when the list is built, and the scanning-state filter passed to the constructor. That last
 * instance is shared by every device's list. Cleanup empties the cache, after which the next
 * request for an address builds and stores a new list.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService.Common.Android.ActionBlockAdapter;
using Syrora.MpHal.MediumService.Common.Android.BleAbstractions;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor;
using Syrora.MpHal.MediumService.Common.Android.OperationExecutor.CommandResponseFilters;

namespace Syrora.MpHal.MediumService.Common.Android
{
    public class CommandResponseFiltersProvider : ICommandResponseFiltersProvider
    {
        /// <summary>
        /// Cache keyed by device address string with the default ordinal comparison, so the same
        /// address in different letter case gets a separate list.
        /// </summary>
        private readonly ConcurrentDictionary<string, List<ICommandResponseFilter>> filters = new ConcurrentDictionary<string, List<ICommandResponseFilter>>();

        private readonly ILoggerProvider loggerProvider;


        private readonly IBluetoothStateProvider bluetoothstateProvider;

        private readonly IActionBlockFactory actionBlockFactory;

        public readonly IScanningStateTrackingFilter scanningStateTrackingFilter;

        public CommandResponseFiltersProvider(
            IScanningStateTrackingFilter scanningStateTrackingFilter,
            ILoggerProvider loggerProvider,
            IBluetoothStateProvider bluetoothstateProvider,
            IActionBlockFactory actionBlockFactory)
        {
            this.scanningStateTrackingFilter = scanningStateTrackingFilter;
            this.loggerProvider = loggerProvider;
            this.bluetoothstateProvider = bluetoothstateProvider;
            this.actionBlockFactory = actionBlockFactory;
        }

        public async Task<ICharacteristicObserver> GetCharacteristicObserverAsync(string deviceAddress)
        {
            var optionObservers = await this.GetOrCreateAsync(deviceAddress).ConfigureAwait(false);
            // First throws InvalidOperationException when no filter in the cached list implements
            // the interface; otherwise the as cast only retypes the match.
            return optionObservers.First(x => x is ICharacteristicObserver) as ICharacteristicObserver;
        }

        public async Task<IConnectionStateObserver> GetConnectionStateObserverAsync(string deviceAddress)
        {
            var optionObservers = await this.GetOrCreateAsync(deviceAddress).ConfigureAwait(false);
            return optionObservers.First(x => x is IConnectionStateObserver) as IConnectionStateObserver;
        }

        /// <summary>
        /// A new list is built on every call, including the awaited Bluetooth state read. GetOrAdd
        /// keeps whichever list is already stored for the address and returns it, so after the
        /// first call the freshly built list is dropped.
        /// </summary>
        public async Task<IEnumerable<ICommandResponseFilter>> GetOrCreateAsync(string deviceAddress)
        {
            var option = await this.CacheValueFactoryAsync(deviceAddress).ConfigureAwait(false);
            return this.filters.GetOrAdd(deviceAddress, option);
        }

        private async Task<List<ICommandResponseFilter>> CacheValueFactoryAsync(string deviceAddress)
        {
            var filters = new List<ICommandResponseFilter>
            {
                new CharacteristicChangedFilter(this.actionBlockFactory, this.loggerProvider),
                new ConnectedDevicesTrackingFilter(this.loggerProvider),
            };
            // The tracker is constructed with the state read during this call, so a cached list
            // keeps the tracker built when the list was first stored.
            filters.Add(new BluetoothStateTracker(await this.bluetoothstateProvider.GetBluetoothStateAsync().ConfigureAwait(false)));
            filters.Add(this.scanningStateTrackingFilter);
            return filters;
        }

        public void Cleanup()
        {
            this.filters.Clear();
        }
    }
}
