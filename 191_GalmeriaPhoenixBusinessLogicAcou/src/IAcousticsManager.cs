using System.ServiceModel;

namespace Galmeria.Phoenix.BusinessLogic.AcousticsManager;

/// <summary>
/// The acoustics manager as the application calls it: sessions are named by their fitting session id.
/// </summary>
[ServiceContract]
public interface IAcousticsManager : IAcousticsManagerBase<string>
{
}
