/*
 * Forwards program-slot activation for a session to the fitting manager facade, which is resolved
 * lazily on first use.
 */
using System;
using System.Collections.Immutable;
using Syrora.MpConfig;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.Composition;


namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    [Export(typeof(IHalAccessor), IsSingleton = true)]
    internal class HalAccessor : IHalAccessor
    {
        private readonly Lazy<IFittingManagerFacade> fittingManagerFacade;

        [ImportingConstructor]
        public HalAccessor(Lazy<IFittingManagerFacade> fittingManagerFacade)
        {
            this.fittingManagerFacade = fittingManagerFacade;
        }

        public void ActivateProgramSlot(SessionData sessionData, ProgramSlot slotId)
        {
            // The null-conditional calls turn activation into a silent no-op when the lazy wrapper
            // or its resolved value is null.
            this.fittingManagerFacade?.Value?.ActivateProgramSlot(sessionData, slotId);
        }
    }
}
