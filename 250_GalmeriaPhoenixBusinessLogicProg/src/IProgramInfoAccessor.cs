/*
 * Declares moves of program information held in HIProdRegs. Three copy overloads cover one whole
 * set to another, one program across two sets, and one program to another within a single set.
 * Swap, reorder by a ProgramId array, and reset each work within one set.
 */
using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    internal interface IProgramInfoAccessor
    {
        void CopyProgramInfo(HIProdRegs destinationProdRegs, HIProdRegs sourceProdRegs);

        void CopyProgramInfo(HIProdRegs destinationProdRegs, HIProdRegs sourceProdRegs, ProgramId programId);

        void CopyProgramInfo(HIProdRegs hiProdRegs, ProgramId destinationProgramId, ProgramId sourceProgramId);

        void SwapProgramInfo(HIProdRegs hiProdRegs, ProgramId sourceProgramId, ProgramId targetProgramId);

        void RearrangeProgramInfo(HIProdRegs hiProdRegs, ProgramId[] newOrder);

        void ResetProgramInfoForProgram(HIProdRegs hiProdRegs, ProgramId programToRemove);
    }
}
