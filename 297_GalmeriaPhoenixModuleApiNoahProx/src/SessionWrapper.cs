/*
 * Adapts a SessionDto to ISession, passing its date and id straight through and wrapping each of
 * its actions in an ActionWrapper that shares this wrapper's NamedPipeCommunication.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Galmeria.Phoenix.Office.NamedPipeImcProxy;

namespace Galmeria.Phoenix.ModuleApi.NoahProxy
{
    public sealed class SessionWrapper : ISession
    {
        private readonly Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto.SessionDto session;
        private readonly NamedPipeCommunication npc;

        public SessionWrapper(Galmeria.Phoenix.Office.NamedPipeImcProxy.Dto.SessionDto session, NamedPipeCommunication npc)
        {
            this.session = session;
            this.npc = npc;
        }

        /// <summary>
        /// Each read builds a new list of new wrappers, so two reads return distinct instances.
        /// </summary>
        public IReadOnlyList<IAction> Actions => session.Actions.Select(a => new ActionWrapper(a,npc)).ToList();
        public DateTime CreateDate => session.CreateDate;
        public int Id => session.Id;
    }
}
