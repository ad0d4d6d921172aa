/*
 * Wires the HAL session layer into a DryIoc registrator: initialization, configuration, the
 * session manager, session state tracking, medium handling, session commands, version and
 * configuration-path providers, HI change detection and two migration workers. These calls create
 * no instances themselves. They only declare how the container builds them and which instances are
 * shared.
 */
using System.Diagnostics.CodeAnalysis;
using Syrora.MpConfig.Core;
using Syrora.OneApp.Lib.Hal.Session.Contracts;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;
using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.ChangeDetection;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Commands;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Medium;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.Setup;
using Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.State;
using Syrora.OneApp.Lib.InternalFramework.AppLifecycleServices;
using Syrora.OneApp.Lib.Storage.Contracts.Migration;
using DryIoc;
using HiChangeDetector = Syrora.OneApp.Lib.Hal.Wrapper.Session.Infrastructure.ChangeDetection.HiChangeDetector;

namespace Syrora.OneApp.Lib.Hal.Wrapper.Session;

/// <summary>
///     Handles the registration of services related to HAL initialization and session management.
/// </summary>
[SuppressMessage("SonarLint", "S1118", Justification = "Backwards compatibility")]
public static class Composition
{
    /// <summary>
    ///     Registers services required for HAL initialization and session
    ///     management in the provided service collection.
    /// </summary>
    /// <param name="registrator">The service collection to register the services with.</param>
    public static void Register(IRegistrator registrator)
    {
        // Registrations without a Reuse argument take the container's default reuse, unlike the
        // ones marked Reuse.Singleton.
        registrator.Register<IHalInitializer, HalInitializer>();
        registrator.Register<IHalSessionConfiguration, HalSessionConfiguration>();
        // RegisterMany exposes the one singleton SessionManager under the service types DryIoc
        // derives from it, so each of those types resolves to the same instance.
        registrator.RegisterMany<SessionManager>(Reuse.Singleton);

        // Session State Tracker
        registrator.Register<SessionStateTracker>(Reuse.Singleton);
        // Both mappings point at the singleton SessionStateTracker registered just above, so
        // read-only and mutable consumers share one state. The concrete registration must exist
        // for these mappings to resolve.
        registrator.RegisterMapping<ISessionStateTracker, SessionStateTracker>();
        registrator.RegisterMapping<IMutableSessionStateTracker, SessionStateTracker>();
        registrator.Register<ISessionStateFactory, SessionStateFactory>();

        registrator.Register<IMediumMonitor, MediumMonitor>();
        registrator.Register<IMediumProvider, MediumProvider>();
        registrator.Register<IOpenSessionCommand, OpenSessionCommand>();
        registrator.Register<ICloseSessionCommand, CloseSessionCommand>();
        registrator.Register<IAssignMediumCommand, AssignMediumCommand>();
        registrator.Register<IReinitializeSessionCommand, ReinitializeSessionCommand>();
        registrator.Register<IHalVersionProvider, HalVersionProvider>();
        registrator.Register<IConfigurationDataAddressProvider, ConfigurationPathProvider>();
        registrator.Register<HiChangeDetector>(Reuse.Singleton);
        // This follows the state tracker pattern: the singleton HiChangeDetector also serves as
        // IHiChangeDetector and as an app-ready service, so all three resolve to one instance.
        registrator.RegisterMapping<IHiChangeDetector, HiChangeDetector>();
        registrator.RegisterMapping<IAppReadyService, HiChangeDetector>();

        //Migrations have to run BEFORE any HI trackers are instantiated
        registrator.Register<IMigrationWorker, PairingSessionIdMigrationWorker>();
        // Added as another IMigrationWorker implementation next to the pairing-session-id worker.
        registrator.Register<IMigrationWorker, LastFittingDateMigrationWorker>();
    }
}
