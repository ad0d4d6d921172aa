// Stand-in for the HIMSA Noah SDK (Himsa.Noah.Modules): patient, session, user, module and property records of the Noah host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Himsa.Noah.Modules
{
    public sealed class Patient
    {
        private readonly List<Session> sessions = new List<Session>();

        public Patient()
        {
            CreateDate = DateTime.Now;
        }

        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string Address3 { get; set; }
        public DateTime BirthDate { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public DateTime CreateDate { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public short Gender { get; set; }
        public string HomeTelephone { get; set; }
        public int Id { get; internal set; }
        public string Insurance1 { get; set; }
        public string Insurance2 { get; set; }
        public string LastName { get; set; }
        public string MobileTelephone { get; set; }
        public string Number { get; set; }
        public string Physician { get; set; }
        public string PostalCode { get; set; }
        public string Referral { get; set; }
        public string SSNumber { get; set; }
        public string Title { get; set; }
        public string WorkTelephone { get; set; }

        public IReadOnlyList<Session> Sessions
        {
            get { lock (sessions) { return sessions.ToList(); } }
        }

        /// <summary>
        /// Reuses today's session, as the host groups a day's actions in one session.
        /// </summary>
        internal Session OpenSession(int moduleId)
        {
            lock (sessions)
            {
                var today = sessions.FirstOrDefault(s => s.CreateDate.Date == DateTime.Today);
                if (today == null)
                {
                    today = new Session(NoahHost.NextSessionId(), this);
                    sessions.Add(today);
                }

                today.ModuleId = moduleId;
                return today;
            }
        }
    }

    public sealed class Session
    {
        internal Session(int id, Patient patient)
        {
            Id = id;
            Patient = patient;
            CreateDate = DateTime.Now;
            Actions = new ActionCollection(this);
        }

        public int Id { get; }
        public DateTime CreateDate { get; }
        public Patient Patient { get; }
        public ActionCollection Actions { get; }
        internal int ModuleId { get; set; }
    }

    public sealed class ActionCollection : IEnumerable<Action>
    {
        private readonly List<Action> actions = new List<Action>();
        private readonly Session session;

        internal ActionCollection(Session session)
        {
            this.session = session;
        }

        /// <summary>
        /// Stores the action in the session under a new id. An action that was copied from a stored one
        /// replaces it, and the replaced one goes to the new action's archive (Parent).
        /// </summary>
        public int Add(Action action)
        {
            if (action == null)
            {
                throw new ArgumentNullException(nameof(action));
            }

            if (action.DataType == null)
            {
                throw new ArgumentException("An action needs a data type.", nameof(action));
            }

            var notification = NotificationType.ActionSavedAsNew;
            lock (actions)
            {
                if (action.CopiedFrom != null && actions.Remove(action.CopiedFrom))
                {
                    action.Parent.Insert(0, action.CopiedFrom);
                    notification = NotificationType.ActionSaved;
                }

                action.Id = NoahHost.NextActionId();
                action.ModuleId = session.ModuleId;
                action.LastModifiedDate = DateTime.Now;
                actions.Add(action);
            }

            NoahHost.Publish(new NotifyEventArgs(notification, action.Id, session.Id, session.ModuleId, 0));
            return action.Id;
        }

        public IEnumerator<Action> GetEnumerator()
        {
            lock (actions) { return actions.ToList().GetEnumerator(); }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class User
    {
        private readonly Dictionary<int, byte[]> setupData = new Dictionary<int, byte[]>();

        public User(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public byte[] GetSetupData()
        {
            lock (setupData) { return setupData.TryGetValue(0, out var data) ? data : new byte[0]; }
        }

        public void SetSetupData(byte[] data)
        {
            lock (setupData) { setupData[0] = data ?? new byte[0]; }
        }
    }

    public sealed class Module
    {
        private Himsa.Noah.IMC.IIMCClient imcClient;

        public Module(int moduleId, string name, string imcServer)
        {
            ModuleId = moduleId;
            Name = name;
            IMCServer = imcServer;
            Protocols = new List<Protocol>();
        }

        public int ModuleId { get; }
        public string Name { get; }
        public string IMCServer { get; }
        public IList<Protocol> Protocols { get; }
        public bool IsIMCRunning => imcClient != null;

        /// <summary>
        /// The host starts the module's IMC server, which then calls the client back; the stand-in
        /// host has no IMC server program, so it only keeps the client while the module is open.
        /// </summary>
        public void LaunchIMCModule(Himsa.Noah.IMC.IIMCClient imcClient)
        {
            if (this.imcClient != null)
            {
                throw new InvalidOperationException($"The IMC server of module {ModuleId} is already running.");
            }

            this.imcClient = imcClient ?? throw new ArgumentNullException(nameof(imcClient));
        }

        public void CloseIMC()
        {
            imcClient = null;
        }
    }

    public sealed class Protocol
    {
        public Protocol(short number)
        {
            Number = number;
        }

        public short Number { get; }
    }

    public sealed class LaunchInfo
    {
        public LaunchInfo(Action action)
        {
            Action = action;
        }

        public Action Action { get; }
    }

    public sealed class NoahProperties
    {
        public NoahProperties(int? maxFastViewBlobSize, string serverMachineName, NoahVersion serverVersion)
        {
            MaxFastViewBlobSize = maxFastViewBlobSize;
            ServerMachineName = serverMachineName;
            ServerVersion = serverVersion;
        }

        public int? MaxFastViewBlobSize { get; }
        public string ServerMachineName { get; }
        public NoahVersion ServerVersion { get; }
    }

    public sealed class NoahVersion
    {
        public NoahVersion(int fileMajorPart, int fileMinorPart)
        {
            FileMajorPart = fileMajorPart;
            FileMinorPart = fileMinorPart;
        }

        public int FileMajorPart { get; }
        public int FileMinorPart { get; }
    }
}
