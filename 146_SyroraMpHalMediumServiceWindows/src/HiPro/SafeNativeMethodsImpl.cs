/*
 * Wraps the HI-PRO driver's exported functions behind ISafeNativeMethods. Each public method
 * passes its arguments unchanged to a private P/Invoke declaration in the nested NativeMethods
 * class and returns the driver's result as is. GetErrorString is the only wrapper that does more:
 * it turns the driver's returned string pointer into a managed string. Every declaration binds to
 * the one library named by HiProLibrary. The runtime loads that library on the first call that
 * needs it, so a missing driver library shows up as a DllNotFoundException at that first call.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using Syrora.MpHal.MediumService.Common.HiPro;

namespace Syrora.MpHal.MediumService.Windows.HiPro;

/// <summary>
/// The HI-PRO driver's native calls (the driver library is installed with the programmer's
/// driver, not shipped with this project); each method forwards to the export of the same name.
/// </summary>
[ExcludeFromCodeCoverage]
internal sealed class SafeNativeMethodsImpl : ISafeNativeMethods
{
    /// <summary>
    /// Bare library name without extension; the runtime's probing adds the platform suffix, so on
    /// Windows it looks for HiPro.dll in the usual search paths.
    /// </summary>
    private const string HiProLibrary = "HiPro";

    /// <summary>
    /// The window handle goes to the driver unchanged as a pointer-sized value.
    /// </summary>
    public bool Login(nint hWnd) => NativeMethods.Login(hWnd);
    public bool Logout() => NativeMethods.Logout();
    /// <summary>
    /// ComParam is marshalled as an ANSI buffer because of the CharSet on the declaration, so the
    /// driver can read the text and also write back into it, up to the builder's capacity.
    /// </summary>
    public bool SetComSettings(StringBuilder ComParam, bool Save) => NativeMethods.SetComSettings(ComParam, Save);
    public bool SetUsbSettings(bool UseUsbDrv, bool Save, bool Test) => NativeMethods.SetUsbSettings(UseUsbDrv, Save, Test);
    public bool SetEnableIO(bool Enable) => NativeMethods.SetEnableIO(Enable);
    public bool StartDataOutput(ushort ClockStartBit, ushort ClockStopBit) => NativeMethods.StartDataOutput(ClockStartBit, ClockStopBit);
    public bool LockComPort() => NativeMethods.LockComPort();
    public bool UnLockComPort() => NativeMethods.UnLockComPort();
    public bool StartDataInput(ushort RepeatCount) => NativeMethods.StartDataInput(RepeatCount);
    /// <summary>
    /// The struct is passed by reference, so any change the driver makes to it is visible in
    /// bitStream after the call returns.
    /// </summary>
    public bool SetOutputBitStream(ref BitStream bitStream) => NativeMethods.SetOutputBitStream(ref bitStream);
    public bool SetHIInterfaceToDefault() => NativeMethods.SetHIInterfaceToDefault();
    public bool SetOutputVoltage(byte VOut) => NativeMethods.SetOutputVoltage(VOut);
    public bool SetEnable50mAbat(bool Enable) => NativeMethods.SetEnable50mAbat(Enable);
    public bool SetProgrammingVoltage(byte value) => NativeMethods.SetProgrammingVoltage(value);
    public bool SetInputThresholdVoltage(byte value) => NativeMethods.SetInputThresholdVoltage(value);
    public bool SetOutput4Specification(byte LowSpec, byte HighSpec, byte UpDownSpec) => NativeMethods.SetOutput4Specification(LowSpec, HighSpec, UpDownSpec);
    public bool SetOutput3Specification(byte LowSpec, byte HighSpec, byte UpDownSpec) => NativeMethods.SetOutput3Specification(LowSpec, HighSpec, UpDownSpec);
    public bool SetSynchComSpec(byte DataPin, byte ClockPin, bool TrigOnEdgeDown) => NativeMethods.SetSynchComSpec(DataPin, ClockPin, TrigOnEdgeDown);
    public bool SetIICComSpec(byte DataPin, byte Speed, byte SendAck, byte DevAddr) => NativeMethods.SetIICComSpec(DataPin, Speed, SendAck, DevAddr);
    public bool SetTimingSpec(ushort Period) => NativeMethods.SetTimingSpec(Period);
    public bool SetOutputDataLines(byte LineData) => NativeMethods.SetOutputDataLines(LineData);
    /// <summary>
    /// Passed by reference like SetOutputBitStream, so whatever the driver writes into the struct
    /// is what the caller reads afterwards.
    /// </summary>
    public bool GetInputData(ref BitStream bitStream) => NativeMethods.GetInputData(ref bitStream);
    /// <summary>
    /// Channel crosses as its underlying integer value, so its enum values must match the numbers
    /// the driver expects.
    /// </summary>
    public bool SetSelectedHI(Channel Ear) => NativeMethods.SetSelectedHI(Ear);
    /// <summary>
    /// Status is an in/out byte: the caller's value goes in, and the driver's value replaces it on
    /// return, separate from the bool result.
    /// </summary>
    public bool StartIICWrite(ushort ClockStartBit, ushort BlockSize, ref byte Status) => NativeMethods.StartIICWrite(ClockStartBit, BlockSize, ref Status);
    public bool StartIICRead(ushort BlockSize, ref byte Status) => NativeMethods.StartIICRead(BlockSize, ref Status);
    /// <summary>
    /// All five builders are filled as ANSI text. Each needs enough capacity before the call,
    /// because the marshaller hands the driver a buffer of the builder's capacity and the text
    /// cannot grow past it.
    /// </summary>
    public bool GetSystemID(StringBuilder Name, StringBuilder MonVersion, StringBuilder Version, StringBuilder SerialNo, StringBuilder DLLVersion) => NativeMethods.GetSystemID(Name, MonVersion, Version, SerialNo, DLLVersion);
    /// <summary>
    /// DeviceType is marshalled as a 4-byte BOOL in both directions, so the caller gets the
    /// driver's flag back in the same variable.
    /// </summary>
    public bool GetDeviceType(ref bool DeviceType) => NativeMethods.GetDeviceType(ref DeviceType);
    public bool SetHighSpeedTimingSpec(ushort Period, bool LegacyTiming) => NativeMethods.SetHighSpeedTimingSpec(Period, LegacyTiming);
    public bool AllocateOutputBuffer(ushort BufSize) => NativeMethods.AllocateOutputBuffer(BufSize);
    public bool SetInitialTimeout(ushort TimeOut) => NativeMethods.SetInitialTimeout(TimeOut);
    public bool SystemReset() => NativeMethods.SystemReset();
    /// <summary>
    /// The driver returns a pointer to an ANSI string, which is copied into a managed string and
    /// not freed here. A null pointer makes PtrToStringAnsi return null, and the ?? turns that into
    /// an empty string, so callers never receive null.
    /// </summary>
    public string GetErrorString(byte lastErrorCode) => Marshal.PtrToStringAnsi(NativeMethods.GetErrorString(lastErrorCode)) ?? string.Empty;
    /// <summary>
    /// Gives the byte that GetErrorString takes, so the two combine as
    /// GetErrorString(GetLastHiProError()) to get readable error text.
    /// </summary>
    public byte GetLastHiProError() => NativeMethods.GetLastHiProError();

    /// <summary>
    /// The class holds no handle or buffer of its own, so there is nothing to release, and driver
    /// state is not touched here.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Holds the raw extern declarations; keeping them private routes every call through the
    /// wrappers above, which is where the string pointer conversion happens.
    /// </summary>
    private static class NativeMethods
    {
        /// <summary>
        /// Every bool return is marshalled as a 4-byte Win32 BOOL, where any nonzero value reads as
        /// true.
        /// </summary>
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool Login(nint hWnd);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool Logout();
        /// <summary>
        /// CharSet.Ansi makes the StringBuilder cross as single-byte ANSI characters rather than
        /// UTF-16.
        /// </summary>
        [DllImport(HiProLibrary, CharSet = CharSet.Ansi)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetComSettings(StringBuilder ComParam, [MarshalAs(UnmanagedType.Bool)] bool Save);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetUsbSettings([MarshalAs(UnmanagedType.Bool)] bool UseUsbDrv, [MarshalAs(UnmanagedType.Bool)] bool Save, [MarshalAs(UnmanagedType.Bool)] bool Test);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetEnableIO([MarshalAs(UnmanagedType.Bool)] bool Enable);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool StartDataOutput(ushort ClockStartBit, ushort ClockStopBit);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool LockComPort();
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool UnLockComPort();
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool StartDataInput(ushort RepeatCount);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetOutputBitStream(ref BitStream bitStream);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetHIInterfaceToDefault();
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetOutputVoltage(byte VOut);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetEnable50mAbat([MarshalAs(UnmanagedType.Bool)] bool Enable);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetProgrammingVoltage(byte value);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetInputThresholdVoltage(byte value);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetOutput4Specification(byte LowSpec, byte HighSpec, byte UpDownSpec);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetOutput3Specification(byte LowSpec, byte HighSpec, byte UpDownSpec);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetSynchComSpec(byte DataPin, byte ClockPin, [MarshalAs(UnmanagedType.Bool)] bool TrigOnEdgeDown);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetIICComSpec(byte DataPin, byte Speed, byte SendAck, byte DevAddr);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetTimingSpec(ushort Period);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetOutputDataLines(byte LineData);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool GetInputData(ref BitStream bitStream);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetSelectedHI(Channel Ear);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool StartIICWrite(ushort ClockStartBit, ushort BlockSize, ref byte Status);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool StartIICRead(ushort BlockSize, ref byte Status);
        [DllImport(HiProLibrary, CharSet = CharSet.Ansi)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool GetSystemID(StringBuilder Name, StringBuilder MonVersion, StringBuilder Version, StringBuilder SerialNo, StringBuilder DLLVersion);
        /// <summary>
        /// The MarshalAs on a ref bool applies both ways, so the 4-byte value is converted on the
        /// way in and again on the way out.
        /// </summary>
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool GetDeviceType([MarshalAs(UnmanagedType.Bool)] ref bool DeviceType);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetHighSpeedTimingSpec(ushort Period, [MarshalAs(UnmanagedType.Bool)] bool LegacyTiming);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool AllocateOutputBuffer(ushort BufSize);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SetInitialTimeout(ushort TimeOut);
        [DllImport(HiProLibrary)] [return: MarshalAs(UnmanagedType.Bool)] internal static extern bool SystemReset();
        /// <summary>
        /// There is no return marshalling here: the raw pointer is passed up so the wrapper decides
        /// how to read it.
        /// </summary>
        [DllImport(HiProLibrary)] internal static extern nint GetErrorString(byte lastErrorCode);
        [DllImport(HiProLibrary)] internal static extern byte GetLastHiProError();
    }
}
