/*
 * Higher-level ExpressLink operations for medium controllers: hex exchange without a timeout
 * argument, typed programmer commands, version queries and open or close state.
 */
using System.Collections.Generic;

namespace Syrora.MpHal.MediumService.Windows.ExpressLink;

#pragma warning disable CA1027

internal interface IExpressLinkDriverFacade
{
    string ReceiveCommand_Hex(string port, string sendData, int bitsToSend, int bitsToReceive);
    void SendProgrammerCommand_Hex(ExpressLinkCommand command, int bitsToSend, bool sendLengthWithCommand, string data);
    IDictionary<string, string> GetVersion();
    string ReadMediumVersion();
    void CloseMedium();
    bool IsOpen { get; }
    void MediumNeedsInitialization();
}
