using Galmeria.Phoenix;
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ProgramEngine
{
    /// <summary>
    /// Represents an contract for entity dedicated for accessing HAL (hardware abstraction layer).
    /// </summary>
    /// <remarks>
    /// All interaction with hearing instruments should be encapsulate either in an interface for an accessor or for an interpreter.
    /// See the class diagram for an overview for how to categories each feature.
    /// </remarks>
    internal interface IHalAccessor
    {
        /// <summary>
        /// Activate program with given identification in the hearing instrument
        /// </summary>
        /// <param name="sessionData">current representation of the hearing instruments</param>
        /// <param name="slotId">program to be activated</param>
        void ActivateProgramSlot(SessionData sessionData, ProgramSlot slotId);
    }
}
