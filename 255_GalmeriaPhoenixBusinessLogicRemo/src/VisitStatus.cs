namespace Galmeria.Phoenix.BusinessLogic.RemoteAssistanceManager
{
    /// <summary>
    /// Value 2 is unused, and the numbers are kept explicit so stored or sent values keep their
    /// meaning.
    /// </summary>
    public enum VisitStatus
    {
        NotStarted = 0,
        Started = 1,
        EndedByHCP = 3
    }
}
