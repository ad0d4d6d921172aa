using System.ComponentModel;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Interface for fitting context data related operations
    /// </summary>
    public interface IFittingContextController
    {
        /// <summary>
        /// Returns current fitting context
        /// </summary>
        /// <returns>current context</returns>
        FittingContext GetCurrentContext();

        /// <summary>
        /// Setter method for currents fitting context
        /// </summary>
        /// <param name="newContext">new fitting context</param>
        /// <exception cref="InvalidEnumArgumentException">if enumeration is not mapped properly</exception>
        void SetNewContext(FittingContext newContext);
    }
}
