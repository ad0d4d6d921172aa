using Galmeria.Phoenix.BusinessLogic;

namespace Syrora.AudiologyService.ProgramService
{
    public interface IProgramInfoHandler
    {
        /// <summary>
        /// The prod regs parameter SyncTinnitusState is stored on program level, while it in the office is on instrument level. Thus,
        /// when the state is changed in the office, it needs to be synchronised on program level.
        /// </summary>
        /// <param name="prodRegs">The prod regs where the state should be synchronised.</param>
        void SynchronizeTinnitusState(HIProdRegs prodRegs);
    }
}
