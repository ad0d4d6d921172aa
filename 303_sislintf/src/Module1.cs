/*
 * Declares the native si_sl driver entry points as static P/Invoke methods. The empty SiSlGalmeria
 * struct is only a typed pointer target, so managed code never reads the driver object's fields.
 * Each entry point after siSlGalmeriaCreate takes that returned pointer as its first argument.
 */
using System;
using System.Runtime.InteropServices;

namespace si_sl_intf {
    /// <summary>
    /// The native ExpressLink driver object; only its address is handled here.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SiSlGalmeria {
    }

    /// <summary>
    /// Entry points of the native si_sl driver library (shipped with the programmer's driver, not
    /// with this project).
    /// </summary>
    internal static unsafe class Module1 {
        /// <summary>
        /// The runtime probes for this name with the platform's usual prefix and extension, so none
        /// is written here.
        /// </summary>
        private const string Library = "si_sl";

        /// <summary>
        /// Cdecl must match the native exports; on 32-bit x86 a mismatch leaves the stack
        /// unbalanced after each call.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern SiSlGalmeria* siSlGalmeriaCreate();

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void siSlGalmeriaDelete(SiSlGalmeria* instance);

        /// <summary>
        /// String arguments go out as BSTRs, but the char* result comes back raw: the runtime
        /// neither converts nor frees it, so the caller has to turn it into a managed string.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern char* siSlGalmeriaReceiveCommand_Hex(SiSlGalmeria* instance, [MarshalAs(UnmanagedType.BStr)] String port, [MarshalAs(UnmanagedType.BStr)] String sendData, int bitsToSend, int bitsToReceive, int readTimeout);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern char* siSlGalmeriaGetCommandResponse_Hex(SiSlGalmeria* instance, int readTimeout);

        /// <summary>
        /// UnmanagedType.U1 passes the flag as one byte instead of the default four-byte BOOL.
        /// </summary>
        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern void siSlGalmeriaSendProgrammerCommand_Hex(SiSlGalmeria* instance, int command, int bitsToSend, [MarshalAs(UnmanagedType.U1)] bool sendLengthWithCommand, [MarshalAs(UnmanagedType.BStr)] String data);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern char* siSlGalmeriaReceiveProgrammerCommand_Hex(SiSlGalmeria* instance, int command, int bitsToReceive, [MarshalAs(UnmanagedType.U1)] bool sendLengthWithCommand);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int siSlGalmeriaGetLastErrorCode(SiSlGalmeria* instance);

        [DllImport(Library, CallingConvention = CallingConvention.Cdecl)]
        internal static extern int siSlGalmeriaGetStatus(SiSlGalmeria* instance);
    }
}
