/*
 * ISession view over a module-API Session that forwards CreateDate and Id.
 */
using System;
using System.Linq;
using Himsa.Noah.Modules;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public sealed class SessionWrapper : ISession
    {
        private readonly Session session;

        public SessionWrapper(Session session)
        {
            this.session = session;
        }

        /// <summary>
        /// Wraps the session's actions into a new list on each read, so callers get a snapshot.
        /// </summary>
        public System.Collections.Generic.IReadOnlyList<IAction> Actions =>
            session.Actions.Select(a => new ActionWrapper(a)).ToList();

        public DateTime CreateDate => session.CreateDate;
        public int Id => session.Id;
    }
}
