/*
 * Keeps one launch session per id in a session storage and routes requests for that id to the
 * session's REM service. OpenSession creates and stores a Disconnected session and tells its
 * callback; ShowModule with a configuration builds a module controller, takes its REM service and
 * activates the module; the data calls forward to that service; CloseModule disconnects and
 * removes the session. Every public method but OpenSession first looks the session up, and logs
 * and returns if it is missing, so OpenSession must come first for an id. Showing with a
 * configuration and closing are refused while the status is Connecting or Disconnecting.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemServiceAccessor;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager.RemSessionStorage;

namespace Galmeria.Phoenix.HardwareAbstraction.RemSystemManager
{
    /// <summary>
    /// Class that relays actions between BUI and REM Service and offers services in the form of methods that can be directly called
    /// </summary>
    [Export(
        "RemModuleLauncherImplementation",
        typeof(IRemModuleLauncher),
        IsSingleton = true)]
    public sealed class RemModuleLauncher : IRemModuleLauncher, ILoggable
    {
        /// <summary>
        /// Holds the sessions by id; every method reads the current session from here instead of
        /// keeping its own copy.
        /// </summary>
        private readonly IRemSessionStorage<RemLaunchSession> remSessionStorage;
        /// <summary>
        /// Builds the module controller for a session in ShowModule; the session's REM service is
        /// taken from that controller.
        /// </summary>
        private readonly IModuleControllerFactory moduleControllerFactory;
        /// <summary>
        /// May be null when no logger is supplied, since the import is optional.
        /// </summary>
        private readonly Lazy<ILogging<RemModuleLauncher>> logging;

        /// <summary>
        /// Yields null rather than throwing when no logger was injected.
        /// </summary>
        public ILogging Logging => logging?.Value;

        [ImportingConstructor]
        public RemModuleLauncher(
            IRemSessionStorage<RemLaunchSession> remSessionStorage,
            IModuleControllerFactory moduleControllerFactory,
            [Instance(IsOptional = true)] Lazy<ILogging<RemModuleLauncher>> logging = null)
        {
            this.moduleControllerFactory = moduleControllerFactory;
            this.remSessionStorage = remSessionStorage;
            this.logging = logging;
        }

        public void OpenSession(string remSessionId, IRemSystemCallback remSystemCallback)
        {
            RemLaunchSession session;
            // A session that already exists for the id is left as it is; a second open only logs
            // an error.
            if (!SessionExists(remSessionId, out session))
            {
                RemSystemState state = new RemSystemState
                {
                    RemConnectionStatus = RemConnectionStatus.Disconnected
                };
                
                this.Log().Debug("RemModuleLauncher.OpenSession: Session id: {0} opened", remSessionId);
                session = new RemLaunchSession
                {
                    SessionId = remSessionId
                };
                // The session is stored before its remaining fields are filled in.
                remSessionStorage.SetSession(session);
                session.Logging = Logging;
                session.SessionId = remSessionId;
                session.RemSystemCallback = remSystemCallback;
                // A new session starts Disconnected, so IsBusy lets the first ShowModule through.
                session.RemSystemState = state;

                // remSystemCallback must not be null, as it is called here right away.
                session.RemSystemCallback.RemSessionOpened(remSessionId);
            }
            else
            {
                this.Log().Error("OpenSession: Session already exist for: " + remSessionId);
            }
        }

        public void ShowModule(string remSessionId, RemLaunchConfiguration remLaunchConfig)
        {
            if (!SessionExists(remSessionId, out RemLaunchSession session))
            {
                this.Log().Error("ShowModule: Session don't exist for: " + remSessionId);
                return;
            }

            // An active module is never rebuilt; the existing controller and service stay in
            // place.
            if (session.IsModuleActive)
            {
                this.Log().Error("ShowModule: Module is already active, connecting aborted. Session id: " + remSessionId);
                return;
            }

            // Checked before Create, so no second controller is built while a connect or
            // disconnect is under way.
            if (IsBusy(session.RemSystemState.RemConnectionStatus))
                return;
            // remLaunchConfig must not be null, since IsStandalone is read from it; the mode is
            // always Patient here.
            session.ModuleController = moduleControllerFactory.Create(session, remLaunchConfig.IsStandalone, RemShowMode.Patient);
            session.RemService = session.ModuleController.RemService;

            session.RemLaunchConfiguration = remLaunchConfig;
            // Stores the session again now that it holds the controller, service and
            // configuration.
            remSessionStorage.SetSession(session);

            // Checked again after the controller is built; if the module is active by now,
            // ActivateModule is not called.
            if (session.IsModuleActive)
            {
                this.Log().Error("ShowModule: Module is already active, connecting aborted. Session id: " + remSessionId);
                return;
            }

            session.ActivateModule();
        }

        public void CloseModule(string remSessionId)
        {
            if (!SessionExists(remSessionId, out RemLaunchSession session))
            {
                this.Log().Error("CloseModule: Session don't exist for: " + remSessionId);
                return;
            }

            // A close is refused while busy, and the session is then left in storage.
            if (IsBusy(session.RemSystemState.RemConnectionStatus))
                return;

            if (session.IsModuleActive)
            {
                this.Log().Debug("CloseModule: Module is active. Session id: "
                    + remSessionId + ", RemStatus: Disconnecting");
                // The status is set to Disconnecting before Disconnect, so a ShowModule or
                // CloseModule that reaches IsBusy meanwhile is refused.
                session.RemSystemState = new RemSystemState
                {
                    RemConnectionStatus = RemConnectionStatus.Disconnecting
                };
                session.RemService?.Disconnect();
            }

            // Runs whether or not the module was active; CloseSession deactivates a module that is
            // still active and then deletes the session.
            CloseSession(remSessionId);
        }

        public void ShowModule(string remSessionId)
        {
            if (!SessionExists(remSessionId, out RemLaunchSession session))
            {
                this.Log().Error("StoreData: Session don't exist for: " + remSessionId);
                return;
            }

            // An inactive module is reported to the session as Disconnected, but the request below
            // is still passed on.
            if (!session.IsModuleActive)
            {
                this.Log().Debug("StoreData: Module isn't active. Session id: "
                    + remSessionId + ", RemStatus: Disconnected");
                session.RemSystemStatusChanged(new RemSystemState
                {
                    RemConnectionStatus = RemConnectionStatus.Disconnected
                });
            }

            // The null-conditional skips the call when no service was set, for example when
            // ShowModule with a configuration never ran for this session.
            session.RemService?.ShowModule();
        }

        public void StoreData(string remSessionId)
        {
            if (!SessionExists(remSessionId, out RemLaunchSession session))
            {
                this.Log().Error("StoreData: Session don't exist for: " + remSessionId);
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Debug("StoreData: Module isn't active. Session id: "
                    + remSessionId + ", RemStatus: Disconnected");
                session.RemSystemStatusChanged(new RemSystemState
                {
                    RemConnectionStatus = RemConnectionStatus.Disconnected
                });
            }

            // Does nothing when the session has no service yet.
            session.RemService?.StoreData();
        }

        public void SendPrescriptionDataToRem(string remSessionId, RemSetPrescriptionData prescriptionData)
        {
            if (!SessionExists(remSessionId, out RemLaunchSession session))
            {
                this.Log().Error("StoreData: Session don't exist for: " + remSessionId);
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Debug("StoreData: Module isn't active. Session id: "
                    + remSessionId + ", RemStatus: Disconnected");
                session.RemSystemStatusChanged(new RemSystemState
                {
                    RemConnectionStatus = RemConnectionStatus.Disconnected
                });
            }

            // prescriptionData is handed to the service without checks; nothing is sent when there
            // is no service.
            session.RemService?.SendPrescriptionDataToRem(prescriptionData);
        }

        public void SendTargetDataToRem(string remSessionId, RemSetTargetData targetData)
        {
            if (!SessionExists(remSessionId, out RemLaunchSession session))
            {
                this.Log().Error("StoreData: Session don't exist for: " + remSessionId);
                return;
            }

            if (!session.IsModuleActive)
            {
                this.Log().Debug("StoreData: Module isn't active. Session id: "
                    + remSessionId + ", RemStatus: Disconnected");
                session.RemSystemStatusChanged(new RemSystemState
                {
                    RemConnectionStatus = RemConnectionStatus.Disconnected
                });
            }

            // targetData is handed to the service as given; nothing is sent when there is no
            // service.
            session.RemService?.SendTargetDataToRem(targetData);
        }

        private void CloseSession(string remSessionId)
        {
            // Looked up again by id, so a session that is already gone is only logged.
            if (!SessionExists(remSessionId, out RemLaunchSession session))
            {
                this.Log().Error("CloseSession: Session don't exist for: " + remSessionId);
                return;
            }

            if (session.IsModuleActive)
            {
                this.Log().Debug(nameof(CloseSession) + ": Module is active. Deactivating. Session id: {0}", remSessionId);
                session.DeactivateModule();
            }
            
            this.Log().Debug("RemModuleLauncher.CloseSessionAction: Session id: {0} closed", remSessionId);
            // After this, every lookup by the id fails until OpenSession is called again.
            remSessionStorage.DeleteSession(remSessionId);
        }

        private bool SessionExists(string remSessionId, out RemLaunchSession session)
        {
            // A null result from the storage means no session for the id.
            session = remSessionStorage.GetSession(remSessionId);

            return session != null;
        }

        private bool IsBusy(RemConnectionStatus remConnectionStatus)
        {
            // Only the two transitional states count as busy: Connecting returns true and logs,
            // while Connected or Disconnected return false.
            if (remConnectionStatus == RemConnectionStatus.Connecting
                || remConnectionStatus == RemConnectionStatus.Disconnecting)
            {
                this.Log().Error(nameof(IsBusy) + ": Unable to Connect/Disconnect, current connection status is: " + remConnectionStatus);
                return true;
            }
            return false;
        }
    }
}
