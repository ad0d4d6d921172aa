/*
 * Reports each program's template, rationale and selection status, and records which programs have
 * been represcribed.
 */
namespace Galmeria.Phoenix.BusinessLogic.ReprescribeEngine
{
    public interface ISideProgramInfo
    {
        string ProgramTemplate(ProgramId programId);
        string Rationale(ProgramId programId);
        ProgramSelection SelectionStatus(ProgramId programId);
        ProgramId[] GetReprescribedPrograms();
        
        void SetReprescribed(ProgramId programId);
    }
}
