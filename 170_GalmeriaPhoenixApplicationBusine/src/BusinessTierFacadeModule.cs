/*
 * Module entry point, exported both as an IPhoenixModule and as the cache broker named
 * "BusinessTierFacadeCache". Initialize sets up the conditions before registering the commands.
 * Cache invalidation requests are forwarded to the conditions, which refresh only when the id
 * matches the current session.
 */
using Galmeria.Phoenix.BusinessLogic.EventBroker;
using Galmeria.Phoenix.Application.ApplicationCore;
using Galmeria.Phoenix.Application.BusinessTierFacade;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    [Export("BusinessTierFacadeCache", typeof(ICacheBroker), IsSingleton = true), 
        Export(typeof(IPhoenixModule), IsSingleton = true)]
    public class BusinessTierFacadeModule : IPhoenixModule, ICacheBroker
    {
        private readonly BusinessLogicConditions conditions;
        private readonly BusinessLogicCommands commands;

        [ImportingConstructor]
        internal BusinessTierFacadeModule(BusinessLogicConditions conditions, BusinessLogicCommands commands)
        {
            this.conditions = conditions;
            this.commands = commands;
        }

        public void Initialize()
        {
            conditions.Initialize();
            commands.Initialize();
        }

        public void InvalidateCacheRequested(string fittingSessionId)
        {
            conditions.InvalidateCache(fittingSessionId);
        }
    }
}
