// Stand-in for the HIMSA Noah SDK (Himsa.Noah.IMC): the commands an IMC client sends to its server.
namespace Himsa.Noah.IMC
{
    public interface IIMCServer
    {
        int Command(int commandID, int info, out object data);

        void Stop();
    }

    public interface IIMCServerEx : IIMCServer
    {
        void CommandEx(int commandID, int info, ref object data, ref int result);
    }
}
