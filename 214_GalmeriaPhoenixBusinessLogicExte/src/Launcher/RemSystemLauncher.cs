/*
 * Routes REM session requests from a fitting session to a module launcher. RemSystemLauncher maps
 * each fitting session id to a REM session id kept in connection storage. It creates a new
 * GUID-based connection on the first open and deletes it on close, and every other call looks that
 * id up and does nothing when there is none. Its calls go to an IRemModuleLauncher;
 * RemModuleLauncherWrapper, exported under that interface, passes each call to the named inner
 * implementation as a priority action on the action queue, keyed by the REM session id. Each
 * public RemSystemLauncher method runs inside a performance sensor.
 */
using System;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.BusinessLogic.ActionQueue;
using Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.AutoFit.UsageLogging;
using Galmeria.Phoenix.BusinessLogic.SessionStorage;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.HardwareAbstraction.RemSystemManager;
using static Galmeria.Phoenix.ApplicationService.LoggingService.LoggingExtension;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Launcher
{
    /// <summary>
    /// Wraps IRemModuleLauncher to add queuing functionality
    /// </summary>
    [Export(typeof(IRemModuleLauncher))]
    internal class RemModuleLauncherWrapper : IRemModuleLauncher
    {
        /// <summary>
        /// Inner launcher imported by the instance name RemModuleLauncherImplementation; the
        /// wrapper calls it only from inside queued actions, never directly.
        /// </summary>
        private readonly IRemModuleLauncher moduleLauncher;
        private readonly IActionQueue actionQueue;

        [ImportingConstructor]
        public RemModuleLauncherWrapper(
            IActionQueue actionQueue,
            [Instance("RemModuleLauncherImplementation")]
            IRemModuleLauncher moduleLauncher)
        {
            this.actionQueue = actionQueue;
            this.moduleLauncher = moduleLauncher;
        }

        public void OpenSession(string remSessionId, IRemSystemCallback remSystemCallback)
        {
            // The lambda captures the arguments, so the queued action runs with the values passed
            // here; the method name goes along as the action's name.
            actionQueue.QueuePriorityAction(remSessionId, () => moduleLauncher.OpenSession(remSessionId, remSystemCallback), "OpenSession");
        }

        public void ShowModule(string remSessionId, RemLaunchConfiguration remLaunchConfig)
        {
            actionQueue.QueuePriorityAction(remSessionId, () => moduleLauncher.ShowModule(remSessionId, remLaunchConfig), "ShowModule");
        }

        public void CloseModule(string remSessionId)
        {
            actionQueue.QueuePriorityAction(remSessionId, () => moduleLauncher.CloseModule(remSessionId), "CloseModule");
        }

        public void ShowModule(string remSessionId)
        {
            actionQueue.QueuePriorityAction(remSessionId, () => moduleLauncher.ShowModule(remSessionId), "ShowModule");
        }

        public void StoreData(string remSessionId)
        {
            actionQueue.QueuePriorityAction(remSessionId, () => moduleLauncher.StoreData(remSessionId), "StoreData");
        }

        public void SendPrescriptionDataToRem(string remSessionId, RemSetPrescriptionData prescriptionData)
        {
            actionQueue.QueuePriorityAction(remSessionId, () => moduleLauncher.SendPrescriptionDataToRem(remSessionId, prescriptionData), "SendPrescriptionDataToRem");
        }

        public void SendTargetDataToRem(string remSessionId, RemSetTargetData targetData)
        {
            actionQueue.QueuePriorityAction(remSessionId, () => moduleLauncher.SendTargetDataToRem(remSessionId, targetData), "SendTargetDataToRem");
        }
    }
    
    [Export("Implementation", typeof(IRemSystemLauncher), IsSingleton = true)]
    public class RemSystemLauncher : IRemSystemLauncher, ILoggable
    {
        /// <summary>
        /// Category shared by every sensor this class creates; the method name passed to Sensor
        /// tells them apart.
        /// </summary>
        private const string PerformanceSensorName = nameof(RemSystemLauncher);

        /// <summary>
        /// Dependencies are Lazy, so each is resolved on its first .Value access rather than when
        /// the launcher is constructed.
        /// </summary>
        private readonly Lazy<IRemModuleLauncher> remModuleLauncher;

        /// <summary>
        /// Instance named RemLaunchSystemCallbackImplementation; used directly for an already open
        /// session and wrapped for a new one.
        /// </summary>
        private readonly Lazy<IRemSystemCallback> remSystemCallback;
        private readonly Lazy<IActionQueue> actionQueue;
        private readonly Lazy<IRemConnectionStorage> remConnectionStorage;
        private readonly Lazy<ISessionStorage> sessionStorage;
        private readonly Lazy<IApplicationUsageLogging> usageLogging;

        // ReSharper disable once MemberCanBePrivate.Global
        public ILogging Logging { get; private set; }


        /// <summary>
        /// Only the logging dependency is optional; it defaults to null and is kept in the Logging
        /// property.
        /// </summary>
        [ImportingConstructor]
        internal RemSystemLauncher(
            Lazy<IRemModuleLauncher> remModuleLauncher,
            [Instance("RemLaunchSystemCallbackImplementation")]
            Lazy<IRemSystemCallback> remLaunchSystemCallback,
            Lazy<IActionQueue> actionQueue,
            Lazy<IRemConnectionStorage> remConnectionStorage,
            Lazy<ISessionStorage> sessionStorage,
            Lazy<IApplicationUsageLogging> usageLogging,
            [Instance(IsOptional = true)]
            ILogging<RemSystemLauncher> logging = null)
        {
            this.remModuleLauncher = remModuleLauncher;
            this.remSystemCallback = remLaunchSystemCallback;
            this.actionQueue = actionQueue;
            this.remConnectionStorage = remConnectionStorage;
            this.sessionStorage = sessionStorage;
            this.usageLogging = usageLogging;
            Logging = logging;
        }


        public void OpenRemSession(string fittingSessionId)
        {
            // The sensor is disposed when the using block ends, including on the early return or
            // an exception.
            using (Sensor(nameof(OpenRemSession)))
            {
                // Check for an existing session of connection
                if (remConnectionStorage.Value.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    // An existing connection is reported as Connected right away and nothing new
                    // is opened, so a second call for the same fitting session keeps the one REM
                    // session.
                    remSystemCallback.Value.RemSystemStatusChanged(remSessionId, new RemSystemState()
                    {
                        RemConnectionStatus = RemConnectionStatus.Connected
                    });

                    return;
                }

                // The fitting session is held for write while the connection is created and
                // opened; if OpenSession throws, Commit is skipped and the transaction is disposed
                // uncommitted.
                using (var transaction = sessionStorage.Value.GetSessionForWrite(fittingSessionId))
                {
                    // A fresh GUID string becomes the REM session id, and AddRemSession records it
                    // against the fitting session so later lookups by fitting session id find it.
                    remSessionId = Guid.NewGuid().ToString();

                    AddRemSession(remSessionId, fittingSessionId);

                    // This local shadows the field, hence this.remSystemCallback; the wrapper, not
                    // the raw callback, is what the module launcher receives.
                    var remSystemCallback = new RemSystemCallbackWrapper(this.remSystemCallback, actionQueue, remConnectionStorage, Logging);

                    remModuleLauncher.Value.OpenSession(remSessionId, remSystemCallback);

                    transaction.Commit();
                }
            }
        }
        
        public void LaunchRemModule(string fittingSessionId, RemModuleConfiguration remModuleConfiguration, bool isStandalone)
        {
            using (Sensor(nameof(LaunchRemModule)))
            {
                // Without a stored connection the request is dropped silently, so OpenRemSession
                // must have run first for this fitting session.
                if (remConnectionStorage.Value.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    // Only the module id is taken from the configuration, together with the
                    // standalone flag.
                    var remLaunchConfig = new RemLaunchConfiguration
                    {
                        IsStandalone = isStandalone,
                        RemModuleId = remModuleConfiguration.ModuleId
                    };

                    remModuleLauncher.Value.ShowModule(remSessionId, remLaunchConfig);

                    // Usage logging runs after ShowModule returns, and LogModuleLaunched keeps its
                    // own failures from leaving this method.
                    LogModuleLaunched(fittingSessionId, remModuleConfiguration);
                }
            }
        }

        public void StoreData(string fittingSessionId)
        {
            using (Sensor(nameof(StoreData)))
            {
                if (remConnectionStorage.Value.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    remModuleLauncher.Value.StoreData(remSessionId);
                }
            }
        }
        
        public void CloseRemModule(string fittingSessionId)
        {
            using (Sensor(nameof(CloseRemModule)))
            {
                if (!remConnectionStorage.Value.TryFindRemConnectionId(fittingSessionId, out var remSessionId))
                {
                    // With no connection there is nothing to close, so the call is logged at Info
                    // level and ignored.
                    this.Log().Info($"{nameof(CloseRemModule)} ignored. Rem session id:{{0}} for fitting session id:{{1}} doesn't exist", remSessionId, fittingSessionId);
                    return;
                }

                remModuleLauncher.Value.CloseModule(remSessionId);

                // Deleting the connection after closing means the next OpenRemSession for this
                // fitting session creates a new REM session id.
                RemoveRemSession(remSessionId);
            }
        }

        #region Private Methods

        private void AddRemSession(string remSessionId, string fittingSessionId)
        {
            // The connection record is required; if storage cannot return a write transaction this
            // throws, and OpenRemSession stops before opening the session.
            if (!remConnectionStorage.Value.TryGetOrCreateRemConnectionForWrite(remSessionId, out var remSessionTransaction))
                throw new NotImplementedException("AddRemSession: Unable to TryGetOrCreateRemConnection for sessionId.");
            using (remSessionTransaction)
            {
                remSessionTransaction.Session.FittingSessionId = fittingSessionId;
                var data = new RemConnectionSessionData
                {
                    // We currently do not use any session data
                };
                // Data always holds the XML form of an empty RemConnectionSessionData, written
                // indented through XmlSerializer.
                remSessionTransaction.Session.Data = data.ToXmlString(new SerializationOptions { Beautify = true, UseXmlSerializer = true });
                // This record is committed in its own transaction, before the caller's fitting
                // session transaction commits.
                remSessionTransaction.Commit();
            }
        }

        private void RemoveRemSession(string remSessionId)
        {
            // A failed delete is logged as an error and not thrown, so CloseRemModule still
            // completes.
            if (!remConnectionStorage.Value.TryDeleteRemConnection(remSessionId))
            {
                this.Log().Error("Unable to TryDeleteRemConnection('" + remSessionId + "')");
            }
        }

        private IDisposable Sensor(string name)
        {
            return this.Log().CreatePerformanceSensor(PerformanceSensorName, name);
        }

        private void LogModuleLaunched(string fittingSessionId, RemModuleConfiguration remModuleConfiguration)
        {
            try
            {
                // Any exception from building or tracking the event is logged and swallowed, so
                // usage logging never breaks a module launch.
                var remModuleLaunchedEvent = AutoFitUsageLogEventFactory.CreateRemModuleLaunchedEvent(fittingSessionId, remModuleConfiguration);

                usageLogging.Value.TrackEvent(remModuleLaunchedEvent);
            }
            catch (Exception e)
            {
                this.Log().Error("Exception thrown while trying to add usage logging point.", e);
            }
        }
        #endregion
    }
}
