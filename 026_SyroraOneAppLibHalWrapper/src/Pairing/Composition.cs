/*
 * Registers the pairing services with a DryIoc registrator. It first hands off to the Connection
 * and Detection compositions, then maps each pairing contract to its implementation, and last adds
 * the platform strategies. Only the cache storage and the reconnection manager are singletons;
 * every other mapping uses the container's default reuse. The Android pairing and reconnection
 * strategies are registered unconditionally, with no runtime platform check.
 */
using DryIoc;

using Syrora.OneApp.Lib.Hal.Pairing.Contracts;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Connection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Detection.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Cache;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Infrastructure.Commands;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;

using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Hal.Wrapper.Pairing.Strategy;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Pairing;

public static class Composition
{
    public static void Register(IRegistrator registrator)
    {
        Connection.Composition.Register(registrator);
        Detection.Composition.Register(registrator);
        
        registrator.Register<IPairingSessionStorage, PairingSessionStorage>();
        // Two implementations are registered for IMigrationWorker. Under DryIoc's default append
        // behaviour both are kept, so consumers that resolve the collection get both workers.
        registrator.Register<IMigrationWorker, DetectedHearingInstrumentMigrationWorker>();
        registrator.Register<IMigrationWorker, PairingSessionStorageMigrationWorker>();
        registrator.Register<IRepository<DetectedHearingInstrumentStoreable>, DetectedHearingInstrumentRepositoryAdapter>();
        // Singleton, so every consumer shares one cache instance and its contents instead of
        // getting a fresh one per resolution.
        registrator.Register<ICacheStorage, CacheStorage>(Reuse.Singleton);
        registrator.Register<ICacheStorageUtilities, CacheStorageUtilities>();
        registrator.Register<ISelectCommand, SelectCommand>();
        registrator.Register<IUnpairCommand, UnpairCommand>();
        registrator.Register<IBondCommand, BondCommand>();
        registrator.Register<IBondCoordinatedSetCommand, BondCoordinatedSetCommand>();
        registrator.Register<IRestoreHearingInstrumentsFromCacheCommand, RestoreHearingInstrumentsFromCacheCommand>();
        registrator.Register<IPairingManager, PairingManager>();
        // Singleton, so reconnection state exists once for the container's lifetime.
        registrator.Register<IReconnectionManager, ReconnectionManager>(Reuse.Singleton);
        registrator.Register<IRssiProvider, RssiProvider>();
        registrator.Register<IGetRssiCommand, GetRssiCommand>();
        registrator.Register<IBleReconnectionStrategyStorage, BleReconnectionStrategyStorage>();
        registrator.Register<IBleDevicesManager, BleDevicesManager>();
        RegisterPlatformSpecificStrategies(registrator);
    }

    private static void RegisterPlatformSpecificStrategies(IRegistrator registrator)
    {
        registrator.Register<IPairingStrategy, AndroidPairingStrategy>();
        registrator.Register<IReconnectionStrategy, AndroidReconnectionStrategy>();
    }
}
