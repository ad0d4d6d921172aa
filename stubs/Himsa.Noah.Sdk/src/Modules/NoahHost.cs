// Stand-in for the HIMSA Noah SDK: the Noah host's database of patients, sessions, actions and modules, kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Himsa.Noah.Modules
{
    public static class NoahHost
    {
        private static readonly object SyncRoot = new object();
        private static readonly List<Patient> patients = new List<Patient>();
        private static readonly List<Module> modules = new List<Module>();
        private static readonly List<EventPublisher> publishers = new List<EventPublisher>();
        private static int lastActionId;
        private static int lastSessionId;
        private static Patient activePatient;

        public static User CurrentUser { get; } = new User(Environment.UserName);

        /// <summary>
        /// The Noah 4 release the stand-in host stands for (its module API reports it as the server's version).
        /// </summary>
        public static Version Version { get; } = new Version(4, 16);

        public static IReadOnlyList<Module> Modules
        {
            get { lock (SyncRoot) { return modules.ToList(); } }
        }

        /// <summary>
        /// The patient the host has open; a host without patients opens a new, empty record.
        /// </summary>
        public static Patient ActivePatient
        {
            get
            {
                lock (SyncRoot)
                {
                    return activePatient ?? (activePatient = AddPatient(new Patient()));
                }
            }
            set
            {
                lock (SyncRoot) { activePatient = value; }
            }
        }

        public static Patient AddPatient(Patient patient)
        {
            lock (SyncRoot)
            {
                patient.Id = patients.Count == 0 ? 1 : patients.Max(p => p.Id) + 1;
                patients.Add(patient);
                return patient;
            }
        }

        public static Patient FindPatient(int id)
        {
            lock (SyncRoot) { return patients.FirstOrDefault(p => p.Id == id); }
        }

        public static Module RegisterModule(int moduleId)
        {
            lock (SyncRoot)
            {
                var module = modules.FirstOrDefault(m => m.ModuleId == moduleId);
                if (module == null)
                {
                    module = new Module(moduleId, $"Module {moduleId}", string.Empty);
                    modules.Add(module);
                }

                return module;
            }
        }

        internal static int NextActionId() => Interlocked.Increment(ref lastActionId);

        internal static int NextSessionId() => Interlocked.Increment(ref lastSessionId);

        internal static void Subscribe(EventPublisher publisher)
        {
            lock (SyncRoot) { publishers.Add(publisher); }
        }

        internal static void Unsubscribe(EventPublisher publisher)
        {
            lock (SyncRoot) { publishers.Remove(publisher); }
        }

        internal static void Publish(NotifyEventArgs args)
        {
            List<EventPublisher> receivers;
            lock (SyncRoot) { receivers = publishers.ToList(); }
            foreach (var publisher in receivers)
            {
                publisher.Raise(args);
            }
        }
    }
}
