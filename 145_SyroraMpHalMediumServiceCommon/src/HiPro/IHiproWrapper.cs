/*
 * Declares the single entry point the medium service uses to drive a HiPro programming interface.
 * It exposes the native call sets and the login handler as properties. It adds FTDI device listing
 * and opening, COM and USB port setup, login and logout, voltage settings, and synchronous and IIC
 * bit-stream transfers. Its Do* setters take doubles, ints and property dictionaries, while
 * ISafeNativeMethods takes bytes and ushorts, so conversion sits behind this interface.
 * ILoginHandlerFactory builds the ILoginHandler this interface exposes from an IHiproWrapper.
 */
namespace Syrora.MpHal.MediumService.Common.HiPro;

public interface IHiproWrapper : IDisposable
{
    ISafeNativeMethods SafeNativeMethods { get; }
    ISafeFtd2xxNativeMethods SafeFtd2XxNativeMethods { get; }
    ILoginHandler LoginHandler { get; }

    /// <summary>
    /// Takes the one device id to leave untouched and yields handles for the others; each handle
    /// can be passed to CloseFtdiDevice.
    /// </summary>
    IEnumerable<nint> OpenClosedFtdiDevicesExceptSelected(string selectedDeviceId);
    string[] GetAllClosedFtdiDevicesIds();
    bool OpenFtdiDeviceById(string deviceId, out nint handle);
    bool CloseFtdiDevice(nint handle);

    bool  SetupComPort(CancellationToken cancellationToken);
    bool  SetupUsbPort(bool useUsbDrv, bool save, bool test);
    MediumException CreateMediumServiceException(string errorMessage);
    byte GetDataPin(IReadOnlyDictionary<string, MediumProperty> mediumProperties);
    byte GetClockPin(IReadOnlyDictionary<string, MediumProperty> mediumProperties);
    byte GetDataPin(IReadOnlyDictionary<string, MediumProperty> mediumProperties, string pinType);
    bool DoLogin(CancellationToken cancellationToken, ConnectionTypes connectionType, string deviceId);
    void DoLogout();
    void DoSetOutputVoltage(double VOut);
    void DoSetEnable50MilliampBattery(bool batteryCurrent);
    void DoSetProgrammingVoltage(double value);
    void DoSetInputThresholdVoltage(double value);
    void DoSetOutput4Specification(IReadOnlyDictionary<string, MediumProperty> mediumProperties);
    void DoSetOutput3Specification(IReadOnlyDictionary<string, MediumProperty> mediumProperties);
    void DoSetSynchComSpec(int DataPin, int ClockPin, bool TrigOnEdgeDown);
    bool HiSpeedSupportedDevice();
    void DoSetTimingSpec(int transmissionSpeed);
    void DoSetHighSpeedTimingSpec(int transmissionSpeed, bool legacyTiming);
    void DoAllocateOutputBuffer(ushort bufferSize);
    void DoSetOutputDataLines(IReadOnlyDictionary<string, MediumProperty> mediumProperties);
    void DoSetComSettings(string comParameter, bool save);
    void DoSetEnableIO(bool enable);
    /// <summary>
    /// Unlike DoSetEnableIO, this returns the outcome as a bool.
    /// </summary>
    bool TryDoSetEnableIO(bool enable);
    void DoStartDataOutput(int clockStartBit, int clockStopBit);
    void DoStartDataInput(int repeatCount);
    void DoSetIICComSpec(int dataPin, int speed, int sendAck, int devAddr);
    void DoSetIICTimeout(int timeout);
    void DoGetInputData(ref BitStream bitStream);
    void DoSetPort(string port);
    int DoGetLastHiProError();
    void DoGetSystemID(out string Name, out string MonVersion, out string Version, out string SerialNo, out string DLLVersion);
    void DoSetOutputBitStream(ref BitStream bitStream);
    /// <summary>
    /// Status is passed by ref so the native call can write error codes back into it.
    /// </summary>
    void DoStartIICWrite(ushort ClockStartBit, ushort BlockSize, ref byte Status);
    void DoStartIICRead(ushort BlockSize, ref byte Status);
    bool DoLockCOMPort();
    bool DoUnLockCOMPort();
}
