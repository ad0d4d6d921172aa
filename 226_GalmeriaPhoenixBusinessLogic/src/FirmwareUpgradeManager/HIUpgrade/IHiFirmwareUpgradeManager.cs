using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.FirmwareUpgradeManager.HIUpgrade {
    /// <summary>
    /// The hearing-instrument firmware upgrade manager as the application calls it: upgrade sessions are named by their id,
    /// each one-way operation is queued on that session and returns at once.
    /// </summary>
    [ServiceContract]
    public interface IHiFirmwareUpgradeManager : IHiFirmwareUpgradeManagerBase<string, Task> {
    }
}
