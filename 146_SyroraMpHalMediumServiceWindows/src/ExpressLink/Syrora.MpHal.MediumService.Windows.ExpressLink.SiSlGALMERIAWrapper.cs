/*
 * Adapts one si_sl_intf.SiSlGALMERIA instance to IExpressLinkDriver by passing each call's
 * arguments and result through unchanged. The instance is created with the wrapper, and Dispose
 * releases it. After that the forwarding methods must not be called, because the field is null.
 */
using System;

namespace Syrora.MpHal.MediumService.Windows.ExpressLink
{
    internal class SiSlGALMERIAWrapper : IExpressLinkDriver, IDisposable
    {
        public string ReceiveCommandHex(string param1, string param2, int param3, int param4, int param5)
        {
            return siSlGalmeria.ReceiveCommand_Hex(param1, param2, param3, param4, param5);
        }

        public string GetCommandResponseHex(int param1)
        {
            return siSlGalmeria.GetCommandResponse_Hex(param1);
        }

        public void SendProgrammerCommandHex(int param1, int param2, bool param3, string param4)
        {
            siSlGalmeria.SendProgrammerCommand_Hex(param1, param2, param3, param4);
        }

        public string ReceiveProgrammerCommandHex(int unnamed000, int unnamed001, bool SendLengthWithCommand)
        {
            return siSlGalmeria.ReceiveProgrammerCommand_Hex(unnamed000,unnamed001,SendLengthWithCommand);
        }

        public int GetLastErrorCode()
        {
            return siSlGalmeria.GetLastErrorCode();
        }

        public int GetStatus()
        {
            return siSlGalmeria.GetStatus();
        }

        /// <summary>
        /// Created once per wrapper and shared by every forwarding method until Dispose clears it.
        /// </summary>
        private si_sl_intf.SiSlGALMERIA siSlGalmeria = new();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional call makes a repeated Dispose do nothing, since the first
                // call leaves the field null.
                siSlGalmeria?.Dispose();
                siSlGalmeria = null;
            }
        }
    }
}
