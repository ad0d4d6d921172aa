/*
 * Sits between the IMC server and a host-supplied IIMCClient. It forwards DataReady and
 * ServerReady to that client and keeps the server object in a field.
 */
namespace Galmeria.Phoenix.ModuleApi.NoahProxy;

using Himsa.Noah.IMC;

public class IMCServerCallbacks : IIMCClient
{
    private readonly IIMCClient noahImc2Client;
    private object imcServer;

    public IMCServerCallbacks(IIMCClient noahImc2Client)
    {
        this.noahImc2Client = noahImc2Client;
    }

    public void DataReady(object data) => noahImc2Client.DataReady(data);

    public void ServerReady(ref object IIMCServer)
    {
        // The inner client gets a ref to this field, so any object it assigns ends up here and not
        // in the caller's variable.
        this.imcServer = IIMCServer;
        this.noahImc2Client.ServerReady(ref imcServer);
    }
}
