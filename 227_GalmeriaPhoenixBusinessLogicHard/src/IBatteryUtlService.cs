/*
 * Declares a service contract for battery access over a medium connection session for one device
 * side. It reads fast-changing battery info and subscribes or unsubscribes to an event given by
 * its path string. Each operation is asynchronous and returns a Task.
 */
using System.ServiceModel;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.Utility;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [ServiceContract]
    public interface IBatteryUtlService
    {
        [OperationContract]
        Task<FastChangingBatteryInfo> GetFastChangingBatteryInfo(
            MediumConnectionSession mediumConnectionSession, StrictSide side);

        [OperationContract]
        Task SubscribeToEventAsync(
            MediumConnectionSession mediumConnectionSession, string eventPath, StrictSide side);

        [OperationContract]
        Task UnsubscribeFromEventAsync(
            MediumConnectionSession mediumConnectionSession, string eventPath, StrictSide side);
    }
}
