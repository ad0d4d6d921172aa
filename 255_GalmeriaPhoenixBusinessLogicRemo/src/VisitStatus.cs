namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// The numbers are kept explicit so stored or sent values keep their meaning; 2 is the
    /// wearer's end of the visit, which the phone sends.
    /// </summary>
    public enum VisitStatus
    {
        NotStarted = 0,
        Started = 1,
        EndedByEndUser = 2,
        EndedByHCP = 3
    }
}
