/*
 * MarshalByRefObject relay for IIMCClient callbacks. DataReady forwards the data unchanged, while
 * ServerReady stores the server object in a field and passes that field by ref to the inner
 * client.
 */
using System;
using Himsa.Noah.IMC;

namespace Galmeria.Phoenix.ModuleApi.NetFramework
{
    public class IMCServerCallbacks : MarshalByRefObject, IIMCClient
    {
        private readonly IIMCClient noahImc2Client;
        private object imcServer;

        public IMCServerCallbacks(IIMCClient noahImc2Client)
        {
            this.noahImc2Client = noahImc2Client;
        }

        public void DataReady(object data)
        {
            noahImc2Client.DataReady(data);
        }

        public void ServerReady(ref object IIMCServer)
        {
            imcServer = IIMCServer;
            noahImc2Client.ServerReady(ref imcServer);
        }
    }
}
