/*
 * Exposes tinnitus state synchronization to this engine by forwarding each call unchanged to the
 * audiology service's own program info handler. The composition container supplies that handler
 * through the importing constructor, and this export is registered as a singleton.
 */
using Syrora.AudiologyService.ProgramService;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    [Export(typeof(IProgramInfoHandler), IsSingleton = true)]
    internal class ProgramInfoHandler : IProgramInfoHandler
    {
        private readonly Syrora.AudiologyService.ProgramService.IProgramInfoHandler programInfoHandler;

        [ImportingConstructor]
        internal ProgramInfoHandler(Syrora.AudiologyService.ProgramService.IProgramInfoHandler programInfoHandler)
        {
            this.programInfoHandler = programInfoHandler;
        }

        public void SynchronizeTinnitusState(HIProdRegs prodRegs)
        {
            programInfoHandler.SynchronizeTinnitusState(prodRegs);
        }
    }
}
