// Stand-in for the HIMSA Noah SDK (Himsa.Noah.IMC): the callbacks an IMC server makes into its client.
namespace Himsa.Noah.IMC
{
    public interface IIMCClient
    {
        void ServerReady(ref object imcServer);

        void DataReady(object data);
    }
}
