/*
 * WCF contract to read, write and check for a demo period counter on one side of a medium
 * connection session.
 */
using System;
using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [ServiceContract]
    public interface IHiStateUtlService
    {
        [OperationContract]
        Task<bool> SetDemoPeriodCounterAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, int counter);

        /// <summary>
        /// The nullable result lets the call return no counter value at all.
        /// </summary>
        [OperationContract]
        Task<Nullable<int>> GetDemoPeriodCounterAsync(MediumConnectionSession mediumConnectionSession, StrictSide side);

        /// <summary>
        /// Lets callers check for the counter before they read or write it.
        /// </summary>
        [OperationContract]
        Task<bool> IsDemoPeriodCounterAvailable(MediumConnectionSession mediumConnectionSession, StrictSide side);
    }
}
