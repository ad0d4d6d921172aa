// Stand-in for the HIMSA Noah SDK (Himsa.Noah.Modules): the module API of the Noah host, backed by the in-memory NoahHost.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Himsa.Noah.Modules
{
    public sealed class ModuleAPI : IDisposable
    {
        private ICallbackHandler callbackHandler;
        private int connectedModuleId;

        public ModuleAPI()
        {
            EventPublisher = new EventPublisher();
        }

        public EventPublisher EventPublisher { get; }

        public bool IsConnected => connectedModuleId != 0;

        public Patient CurrentPatient { get; private set; }

        public Session CurrentSession { get; private set; }

        public User CurrentUser { get; private set; }

        public IReadOnlyList<Module> Modules => NoahHost.Modules;

        /// <summary>
        /// Registers the module with the host, makes the host's active patient current and opens a
        /// new session for it, as the host does when it launches a module.
        /// </summary>
        public void Connect(int moduleId, ICallbackHandler callbackHandler)
        {
            if (moduleId <= 0)
            {
                throw new ArgumentOutOfRangeException(nameof(moduleId), "Module id must be positive.");
            }

            if (IsConnected)
            {
                throw new InvalidOperationException($"Already connected as module {connectedModuleId}.");
            }

            this.callbackHandler = callbackHandler;
            connectedModuleId = moduleId;
            NoahHost.RegisterModule(moduleId);
            CurrentUser = NoahHost.CurrentUser;
            CurrentPatient = NoahHost.ActivePatient;
            CurrentSession = CurrentPatient.OpenSession(moduleId);
            NoahHost.Subscribe(EventPublisher);
        }

        public void Disconnect()
        {
            if (!IsConnected)
            {
                return;
            }

            NoahHost.Unsubscribe(EventPublisher);
            connectedModuleId = 0;
            callbackHandler = null;
            CurrentSession = null;
            CurrentPatient = null;
            CurrentUser = null;
        }

        /// <summary>
        /// The stand-in host launches modules without a selected action.
        /// </summary>
        public LaunchInfo GetLaunchInfo()
        {
            EnsureConnected();
            return new LaunchInfo(null);
        }

        public static NoahProperties GetNoahProperties()
        {
            return new NoahProperties(null, Environment.MachineName, new NoahVersion(NoahHost.Version.Major, NoahHost.Version.Minor));
        }

        /// <summary>
        /// Makes the patient whose id is the first entry of patientInfo the current one; false when the
        /// host has no such patient.
        /// </summary>
        public bool SetPatientByInfo(int[] patientInfo, out int patientId)
        {
            EnsureConnected();
            patientId = 0;
            var patient = patientInfo == null || patientInfo.Length == 0 ? null : NoahHost.FindPatient(patientInfo[0]);
            if (patient == null)
            {
                return false;
            }

            NoahHost.ActivePatient = patient;
            CurrentPatient = patient;
            CurrentSession = patient.OpenSession(connectedModuleId);
            patientId = patient.Id;
            NoahHost.Publish(new NotifyEventArgs(NotificationType.PatientChanged, 0, CurrentSession.Id, connectedModuleId, 0));
            return true;
        }

        public void Dispose()
        {
            Disconnect();
        }

        private void EnsureConnected()
        {
            if (!IsConnected)
            {
                throw new InvalidOperationException("The module is not connected to Noah.");
            }
        }
    }

    public sealed class EventPublisher
    {
        public event EventHandler<EventArgs> Notify;

        internal void Raise(NotifyEventArgs args)
        {
            Notify?.Invoke(this, args);
        }
    }

    public interface ICallbackHandler
    {
        bool CanSwitchPatient();

        bool AcceptToDisconnect();
    }

    public enum NotificationType
    {
        Unknown = 0,
        ActionDeleted,
        ActionSaved,
        ActionSavedAsNew,
        PatientChanged,
        SessionChanged,
        ViewActionRequest,
        UIActionVisibilityChanged,
        QuitApplication,
        RequestForSamples,
    }

    public sealed class NotifyEventArgs : EventArgs
    {
        public NotifyEventArgs(NotificationType notification, int actionId, int sessionId, int moduleId, int manufacturerId)
        {
            Notification = notification;
            ActionId = actionId;
            SessionId = sessionId;
            ModuleId = moduleId;
            ManufacturerId = manufacturerId;
        }

        public NotificationType Notification { get; }
        public int ActionId { get; }
        public int SessionId { get; }
        public int ModuleId { get; }
        public int ManufacturerId { get; }
    }
}
