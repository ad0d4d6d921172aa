/*
 * Each public method forwards its arguments unchanged to the matching Module1 entry point, with
 * the native instance pointer siSlGalmeria added in front. Methods that return text pass the raw
 * char* result through ConvertBSTRToString, while the two int queries return the native value
 * directly.
 */
using System;
using System.Runtime.InteropServices;

namespace si_sl_intf {
    /// <summary>
    /// The six driver calls of the ExpressLink programmer, forwarded to the native si_sl object
    /// this instance owns; returned BSTRs become strings ("" for none).
    /// </summary>
    public partial class SiSlGALMERIA {
        public unsafe String ReceiveCommand_Hex(String port, String sendData, int bitsToSend, int bitsToReceive, int readTimeout) {
            return ConvertBSTRToString (si_sl_intf.Module1.siSlGalmeriaReceiveCommand_Hex (siSlGalmeria, port, sendData, bitsToSend, bitsToReceive, readTimeout));
        }

        public unsafe String GetCommandResponse_Hex(int readTimeout) {
            return ConvertBSTRToString (si_sl_intf.Module1.siSlGalmeriaGetCommandResponse_Hex (siSlGalmeria, readTimeout));
        }

        /// <summary>
        /// MarshalAs has no effect on a managed method's parameter; the one-byte marshalling takes
        /// effect only on the Module1 declaration.
        /// </summary>
        public unsafe void SendProgrammerCommand_Hex(int command, int bitsToSend, [MarshalAs(UnmanagedType.U1)] bool sendLengthWithCommand, String data) {
            si_sl_intf.Module1.siSlGalmeriaSendProgrammerCommand_Hex (siSlGalmeria, command, bitsToSend, sendLengthWithCommand, data);
        }

        public unsafe String ReceiveProgrammerCommand_Hex(int command, int bitsToReceive, [MarshalAs(UnmanagedType.U1)] bool sendLengthWithCommand) {
            return ConvertBSTRToString (si_sl_intf.Module1.siSlGalmeriaReceiveProgrammerCommand_Hex (siSlGalmeria, command, bitsToReceive, sendLengthWithCommand));
        }

        /// <summary>
        /// The native code is returned unchanged and is not mapped to an exception or a managed
        /// enum.
        /// </summary>
        public unsafe int GetLastErrorCode() {
            return si_sl_intf.Module1.siSlGalmeriaGetLastErrorCode (siSlGalmeria);
        }

        public unsafe int GetStatus() {
            return si_sl_intf.Module1.siSlGalmeriaGetStatus (siSlGalmeria);
        }
    }
}
