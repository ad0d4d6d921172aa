/*
 * Exposes the current REM procedure by reading it from the AutoFit preference manager on each
 * call. The manager is held as Lazy and resolved on first use, because the manager's own
 * constructor takes this provider, so resolving both eagerly would form a cycle.
 */
using System;
using Galmeria.Phoenix.BusinessLogic.AutoFit;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    [Export(typeof(IAutoFitRemProcedureProvider), IsSingleton = true)]
    public class AutoFitRemProcedureProvider : IAutoFitRemProcedureProvider
    {
        private readonly Lazy<IAutoFitPreferenceManager> preferenceManager;

        [ImportingConstructor]
        public AutoFitRemProcedureProvider(Lazy<IAutoFitPreferenceManager> preferenceManager)
        {
            this.preferenceManager = preferenceManager;
        }

        public RemProcedure GetRemProcedure()
        {
            return preferenceManager.Value.GetRemProcedure();
        }
    }
}
