/*
 * Registers this module's services in a DryIoc container. Configure adds the facade, progress
 * trackers, Bluetooth-off subscriber, repository, both legacy migration workers and the loggers.
 * It then adds the routing strategy through RegisterPlatformDependencies. Registrations with
 * Reuse.Singleton share one instance per container. The others use DryIoc's default transient
 * reuse, so each resolve creates a new instance.
 */
using DryIoc;
using Syrora.OneApp.Module.Contracts.PairingFlow;
// using Syrora.OneApp.Module.PairingFlow.Core.Enums; (no such namespace; nothing used from it)
// using Syrora.OneApp.Lib.UI.Core.Composition; (no such namespace; nothing used from it)
using Syrora.OneApp.Lib.InternalFramework;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.HiStatus;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.ProgressBar;
using Syrora.OneApp.Lib.UI.Core.VisualLayer.HearingAidsProcessIndicator;
using Syrora.OneApp.Lib.Diagnostics.Contracts;
using Syrora.OneApp.Lib.UI.Core.Utils.Progress;
using System.Reactive.Linq;
// using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiService; (no such namespace; nothing used from it)
using Syrora.OneApp.Module.PairingFlow.Core.LogPoints;
using Syrora.OneApp.Lib.LogPoints.Contracts;
// using Syrora.OneApp.Lib.Storage.Contracts.Store; (no such namespace; nothing used from it)
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.Storage.Contracts.Database;
using Syrora.OneApp.Lib.MobileDevice.Contracts;
using Syrora.OneApp.Lib.Hal.Pcs.Contracts;
// using Syrora.OneApp.Lib.Configuration.Contracts.Cache; (no such namespace; nothing used from it)
using Syrora.OneApp.Module.PairingFlow.Core.Flow;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.SharedFlow;
using Syrora.OneApp.Module.PairingFlow.Core.Flow.AndroidFlow;
using Syrora.OneApp.Module.PairingFlow.Core.Progress;

namespace Syrora.OneApp.Module.PairingFlow.Core
{
    public static class PairingFlowCoreComposition
    {
        public static void Configure(IRegistrator registrator)
        {
            // The facade is a singleton, so every consumer sees the same pairing-flow state.
            registrator.Register<IPairingFlowFacade, PairingFlowFacade>(Reuse.Singleton);
            // These trackers are transient, so each resolve gets its own tracker and its own
            // interval subscription source.
            registrator.Register<IProgressTracker<HearingAidProcessIndicatorState>, ConnectProgressTracker>();
            registrator.Register<IProgressTracker<ProgressState>, DetectProgressTracker>();
            registrator.Register<IBluetoothOffSubscriber, BluetoothOffSubscriber>(Reuse.Singleton);
            registrator.Register<IPairingFlowStoreableRepository, PairingFlowStoreableRepository>();
            // Both workers are registered under IMigrationWorker, so a consumer that resolves
            // every IMigrationWorker receives both.
            registrator.Register<IMigrationWorker, EventGroupMigrationWorker>();
            registrator.Register<IMigrationWorker, EventGroupDateMigrationWorker>();
            // RegisterMany registers each logger under the service types DryIoc derives from it,
            // and all of them share one singleton instance.
            registrator.RegisterMany<PairingSessionLogger>(Reuse.Singleton);
            registrator.RegisterMany<HiConnectionLogger>(Reuse.Singleton);

            RegisterPlatformDependencies(registrator);
        }

        private static void RegisterPlatformDependencies(IRegistrator registrator)
        {
            // AndroidRoutingStrategy is the only IRoutingStrategy registered here, and it is a
            // singleton.
            registrator.Register<IRoutingStrategy, AndroidRoutingStrategy>(Reuse.Singleton);
        }
    }
}
