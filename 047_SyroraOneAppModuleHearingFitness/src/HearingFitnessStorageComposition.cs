/*
 * Registers the hearing-fitness storage types with the DryIoc container. The counter and
 * counter-reset entities are registered through the storage library's RegisterTableSet chain. Each
 * gets a table set description, a repository bound to its contract, and its migrations: five for
 * counters and one for counter resets. The goals repository is registered with Reuse.Singleton, so
 * one instance is shared across the container. The legacy goal migration worker is registered
 * under IMigrationWorker.
 */
using DryIoc;

using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Counter;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.CounterReset;
using Syrora.OneApp.Module.HearingFitness.Storage.Contracts.Goals;
using Syrora.OneApp.Lib.Storage.Contracts;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.Storage.ImplementationContracts;
using Syrora.OneApp.Module.HearingFitness.Storage.Counter;
using Syrora.OneApp.Module.HearingFitness.Storage.CounterReset;
using Syrora.OneApp.Module.HearingFitness.Storage.Goals;

namespace Syrora.OneApp.Module.HearingFitness.Storage
{
    public static class HearingFitnessStorageComposition
    {
        public static void Configure(IRegistrator registrator)
        {
            registrator.RegisterTableSet<Contracts.Counter.Counter, CounterTableSetDescription>()
                .WithRepository<ICounterRepository, CounterRepository>()
                .WithMigration<CounterTableSetMigrationV1V0>()
                .WithMigration<CounterTableSetMigrationV1V1>()
                .WithMigration<CounterTableSetMigrationV1V2>()
                .WithMigration<CounterTableSetMigrationV1V3>()
                .WithMigration<CounterTableSetMigrationV1V4>();

            registrator.RegisterTableSet<Contracts.CounterReset.CounterReset, CounterResetTableSetDescription>()
                .WithRepository<ICounterResetRepository, CounterResetRepository>()
                .WithMigration<CounterResetTableSetMigrationV1V0>();

            registrator
                .Register<IWearTimeDailyGoalsRepository, WearTimeDailyGoalsRepository>(Reuse.Singleton);

            // Registered without an explicit reuse, unlike the goals repository above.
            registrator
                .Register<IMigrationWorker, WearTimeDailyGoalMigrationWorker>();
        }

    }
}
