using System.ServiceModel;
using System.Threading.Tasks;

namespace Galmeria.Phoenix.BusinessLogic.IndicatorDemonstrationManager
{
    /// <summary>
    /// The spoken notification manager as the application calls it: sessions are named by their fitting session id,
    /// the one-way operations return their task.
    /// </summary>
    [ServiceContract]
    public interface ISpokenNotificationManager : ISpokenNotificationManagerBase<string, Task>
    {
    }
}
