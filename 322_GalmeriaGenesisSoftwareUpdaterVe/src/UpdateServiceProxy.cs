using System.ServiceModel;
using Galmeria.Genesis.SoftwareUpdater.Common;

namespace Galmeria.Genesis.SoftwareUpdater.VersionManager
{
    using Galmeria.Genesis.SoftwareUpdater.VersionManager.UpdateService;

    /// <summary>
    /// Summary description for UpdateServiceProxy.
    /// </summary>
    public class UpdateServiceProxy : UpdateWebServiceClient, IUpdateService
    {
    }
}
