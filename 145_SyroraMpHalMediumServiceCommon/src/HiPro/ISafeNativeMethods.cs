using System.Runtime.InteropServices;
using System.Text;

namespace Syrora.MpHal.MediumService.Common.HiPro;

/// <summary>
/// Thin layer over the programmer's native calls; nearly all return false on failure, and
/// GetLastHiProError then gives the error code.
/// </summary>
public interface ISafeNativeMethods : IDisposable
{
    //General
    bool Login(nint hWnd);
    bool Logout();
    /// <summary>
    /// Save asks the native layer to keep the COM settings as well as apply them.
    /// </summary>
    bool SetComSettings(StringBuilder ComParam, [MarshalAs(UnmanagedType.Bool)] bool Save);
    bool SetUsbSettings([MarshalAs(UnmanagedType.Bool)] bool UseUsbDrv, [MarshalAs(UnmanagedType.Bool)] bool Save, [MarshalAs(UnmanagedType.Bool)] bool Test);
    bool SetEnableIO([MarshalAs(UnmanagedType.Bool)] bool Enable);

    /// <summary>
    /// The start and stop bits bound which bits of the output stream are clocked out.
    /// </summary>
    bool StartDataOutput(ushort ClockStartBit, ushort ClockStopBit);

    bool LockComPort();
    bool UnLockComPort();
    bool StartDataInput(ushort RepeatCount);
    /// <summary>
    /// By ref so the native side reads the caller's BitStream without a copy.
    /// </summary>
    bool SetOutputBitStream(ref BitStream bitStream);
    bool SetHIInterfaceToDefault();

    //CP in general
    bool SetOutputVoltage(byte VOut);
    bool SetEnable50mAbat([MarshalAs(UnmanagedType.Bool)] bool Enable);
    bool SetProgrammingVoltage(byte value);
    bool SetInputThresholdVoltage(byte value);
    /// <summary>
    /// Output 4 and output 3 each take low, high and up/down specification bytes in the same order.
    /// </summary>
    bool SetOutput4Specification(byte LowSpec, byte HighSpec, byte UpDownSpec);
    bool SetOutput3Specification(byte LowSpec, byte HighSpec, byte UpDownSpec);

    //Synchronous Communication
    bool SetSynchComSpec(byte DataPin, byte ClockPin, [MarshalAs(UnmanagedType.Bool)] bool TrigOnEdgeDown);

    //I2C Communication
    bool SetIICComSpec(byte DataPin, byte Speed, byte SendAck, byte DevAddr);
    bool SetTimingSpec(ushort Period);
    bool SetOutputDataLines(byte LineData);
    /// <summary>
    /// Fills the caller's BitStream in place with the data read from the device.
    /// </summary>
    bool GetInputData(ref BitStream bitStream);

    //EarSelect
    bool SetSelectedHI(Channel Ear);
    //Start Data Transfer
    /// <summary>
    /// Start sending a data stream
    /// </summary>
    /// <param name="Status">contains error codes in case of an </param>
    bool StartIICWrite(ushort ClockStartBit, ushort BlockSize, ref byte Status);
    /// <summary>
    /// Start reading a data stream
    /// </summary>
    /// <param name="Status">contains error codes in case of an </param>
    bool StartIICRead(ushort BlockSize, ref byte Status);

    //CP Info and Status
    bool GetSystemID(StringBuilder Name, StringBuilder MonVersion, StringBuilder Version, StringBuilder SerialNo, StringBuilder DLLVersion);
    /// <summary>
    /// DeviceType is an out value passed by ref and marshalled as a Win32 BOOL.
    /// </summary>
    bool GetDeviceType([MarshalAs(UnmanagedType.Bool)] ref bool DeviceType);
    // NoahLink Wireless Specific
    bool SetHighSpeedTimingSpec(ushort Period, [MarshalAs(UnmanagedType.Bool)] bool LegacyTiming);
    bool AllocateOutputBuffer(ushort BufSize);
    bool SetInitialTimeout(ushort TimeOut);

    bool SystemReset();
    /// <summary>
    /// Turns the byte returned by GetLastHiProError into readable text.
    /// </summary>
    string GetErrorString(byte lastErrorCode);
    byte GetLastHiProError();
}
