/*
 * Low-level ExpressLink driver contract that exchanges commands and responses as hex strings, with
 * bit counts and read timeouts. The bool parameters marshal as one byte instead of the four-byte
 * Win32 BOOL. It is disposable, so its holder must dispose it.
 */
using System.Runtime.InteropServices;
using Syrora.MpHal.MediumService.Common.HiPro;

namespace Syrora.MpHal.MediumService.Windows.ExpressLink;

public interface IExpressLinkDriver : IDisposable
{
    string ReceiveCommandHex(
        string port,
        string sendData,
        int bitsToSend,
        int bitsToReceive,
        int readTimeout
    );

    string GetCommandResponseHex(int readTimeout);

    void SendProgrammerCommandHex(
        int unnamed000,
        int unnamed001,
        [MarshalAs(UnmanagedType.U1)] bool sendLengthWithCommand,
        string data
    );

    string ReceiveProgrammerCommandHex(
        int unnamed000,
        int unnamed001,
        [MarshalAs(UnmanagedType.U1)] bool SendLengthWithCommand
    );

    int GetLastErrorCode();

    int GetStatus();
}
