using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.ProgramManager
{
    /// <summary>
    /// The program manager of a fitting session (written from its callers in the business-tier facade).
    /// </summary>
    [ServiceContract]
    public interface IProgramManager
    {
        /// <summary>
        /// The program slot that is active in the session.
        /// </summary>
        [OperationContract]
        ProgramSlot GetActiveProgram(string fittingSessionId);
    }
}
