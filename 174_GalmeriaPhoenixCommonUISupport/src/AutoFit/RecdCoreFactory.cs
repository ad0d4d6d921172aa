/*
 * Exported as a singleton factory. Each Create call returns a new RecdCore that shares the same
 * lazily resolved module resolver, fitting support and office client manager.
 */
using System;
using Galmeria.Phoenix.Composition;
using Galmeria.Phoenix.BusinessLogic.Office;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IRecdCoreFactory), IsSingleton = true)]
    public class RecdCoreFactory : IRecdCoreFactory
    {
        private readonly Lazy<IAutoFitModuleResolver> moduleResolver;
        private readonly Lazy<IFittingSupport> fittingSupport;
        private readonly Lazy<IOfficeClientManager> officeClientManager;

        [ImportingConstructor]
        public RecdCoreFactory(Lazy<IAutoFitModuleResolver> moduleResolver, Lazy<IFittingSupport> fittingSupport, Lazy<IOfficeClientManager> officeClientManager)
        {
            this.moduleResolver = moduleResolver;
            this.fittingSupport = fittingSupport;
            this.officeClientManager = officeClientManager;
        }

        public RecdCore Create()
        {
            return new RecdCore(moduleResolver, fittingSupport, officeClientManager);
        }
    }
}
