/*
 * Sends and receives text commands, with helpers that convert between strings and byte arrays.
 */
using System;

namespace Galmeria.Cosmos
{
    public interface IDeveloperDeviceControl
    {
        Byte[] StrToByteArray(string str);
        string ByteArrayToStr(Byte[] bArr);
        void SendCommand(string sCmd);
        void ReceiveCommand(int responseTime, out string sCmd);
        void Command(string sCmd);
    }
}
