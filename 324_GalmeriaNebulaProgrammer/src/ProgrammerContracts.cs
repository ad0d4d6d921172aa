/*
 * Declares the public contracts of the programmer library: the connection states and message types
 * of a BLE fitting service, the fault cause codes, and three interfaces. IBLEFittingService covers
 * one fitting session: connect, bond, authenticate, exchange raw data or typed messages, and
 * receive messages through an event. IBLEFittingDevice covers a dongle: it extends the two Cosmos
 * BLE master interfaces and adds lifecycle, identity reads, firmware programming and scan control.
 * IWirelessProgrammerDevice covers a wireless programmer that links to left and right hearing
 * instruments and sends NearLink requests.
 */
using System;
using System.Threading.Tasks;
using Galmeria.Cosmos;

namespace Galmeria.Nebula.Programmer
{
    /// <summary>
    /// Values are numbered 0 to 3 in declaration order, so a default-initialised field reads
    /// Disconnected.
    /// </summary>
    public enum FittingServiceState
    {
        Disconnected,
        Connected,
        Bonded,
        Authenticated
    }

    /// <summary>
    /// Takes the same four values that SendFittingMsgAsync sends, so a handler receives a message
    /// in the form a sender would pass it.
    /// </summary>
    public delegate void FittingMsgDelegate(FittingMsgType type, byte group, byte opcode, byte[] args);

    /// <summary>
    /// Backed by a byte and has eight members, numbered 0 to 7 in declaration order.
    /// </summary>
    public enum FittingMsgType : byte
    {
        REQ,
        RSP,
        CMD,
        NTF,
        CFM,
        IND,
        NA1,
        NA2
    }

    /// <summary>
    /// Returned by GetCapabilitiesAsync; mtu is an unsigned 16-bit field and compression a single
    /// byte.
    /// </summary>
    public struct FittingServiceCapability
    {
        public ushort mtu;
        public byte compression;
    }

    public interface IBLEFittingService
    {
        FittingServiceState State { get; }
        Task<FittingServiceCapability> GetCapabilitiesAsync();
        Task SetBondedAsync();
        /// <summary>
        /// An interface's default argument is filled in at the call site from the declared type, so
        /// callers through this interface pass key index 0 unless they name another.
        /// </summary>
        Task SetAuthenticatedAsync(byte keyIndex = 0);
        Task<bool> ReleaseAsync();
        /// <summary>
        /// A caller that omits connInterval passes 6 through this interface.
        /// </summary>
        Task ConnectAsync(int connectTimeout, int linkTimeout, ushort connInterval = 6);
        Task DisconnectAsync();
        Task<byte[]> GetHiIDAsync();
        Task<byte[]> SendReceiveAsync(byte[] data);
        Task<byte> GetProtocolVersionAsync();
        Task ReDiscoverFittingService();
        event FittingMsgDelegate FittingMsgReceived;
        Task SendFittingMsgAsync(FittingMsgType type, byte group, byte opcode, byte[] args);
    }

    /// <summary>
    /// Unspecified is the first member here, so default(ExceptionCause) is Unspecified.
    /// </summary>
    public enum ExceptionCause
    {
        Unspecified,
        ProtocolVersionMismatch,
        WrongMode,
        PowerOff,
        NotPaired,
        Malfunction
    }

    /// <summary>
    /// Unspecified is the fifth member, value 4, so default(LinkExceptionCause) is
    /// RetriesExhausted, not Unspecified.
    /// </summary>
    public enum LinkExceptionCause
    {
        RetriesExhausted,
        NLInterference,
        NoiseInterference,
        DeviceConnection,
        Unspecified,
        BadID
    }

    /// <summary>
    /// GetFitting returns one IBLEFittingService for a given IBLEConnection; firmware programming
    /// reports through ProgressChanged, UploadSucceeded and UploadFailed.
    /// </summary>
    public interface IBLEFittingDevice : Galmeria.Cosmos.IBLEMaster2, Galmeria.Cosmos.IBLEMaster
    {
        void Open();
        void Close();
        ICosmosDevice CosmosDevice { get; }
        EDeviceMode ReadDeviceMode();
        Version ReadProtocolVersion();
        Version Getdll_to_deviceProtocolVersion();
        string ReadProductName();
        Version ReadFirmwareVersion();
        string ReadHardwareVersion();
        int ReadSerialNumber();
        IBLEFittingService GetFitting(IBLEConnection connection);
        event EventHandler<DeviceConnection> ConnectionStatusChanged;
        Task PauseScanning();
        Task ResumeScanning();
        bool PsGetFreeCount(out ushort FreeCount);
        void PsCleanup();
        bool DevicePresent { get; }
        bool IsOpen { get; }
        event EventHandler<FirmwareProgressEventArgs> ProgressChanged;
        event EventHandler UploadSucceeded;
        event EventHandler<UpgradeFailedEventArgs> UploadFailed;
        bool ProgramFirmware(string sPackagePath);
        bool ValidateFirmware(string sPackagePath);
        void QueryDeviceIntegrity();
        event EventHandler<EventArgs<DeviceIntegrity>> ReportDeviceIntegrity;
        string ErrorMessage();
    }

    public interface IWirelessProgrammerDevice
    {
        byte NumberOfRetries { get; set; }
        /// <summary>
        /// Set-only: callers can write the preamble length but can never read it back through this
        /// interface.
        /// </summary>
        byte PreambleLength { set; }
        void ConnectHI(Side side, NLAddress hiAddress);
        void DisconnectHI(Side side);
        event EventHandler<NearLinkLinkStatus> LinkQualityChanged;
        NearLinkLinkStatus ReadLinkQuality(Side side);
        event EventHandler<NeckloopStatus> NeckloopChanged;
        bool IsNeckloopConnected { get; }
        void Send(NearlinkTx request);
        /// <summary>
        /// singleTransmit defaults to false for both array overloads of Send and SendReceive.
        /// </summary>
        void Send(NearlinkTx[] request, bool singleTransmit = false);
        NearlinkRx SendReceive(NearlinkTx request);
        NearlinkRx[] SendReceive(NearlinkTx[] request, bool singleTransmit = false);
        /// <summary>
        /// Takes one request but returns an array of replies, unlike the single-request
        /// SendReceive.
        /// </summary>
        NearlinkRx[] SendReceiveMultiple(NearlinkTx request);
        void Connect();
        void Disconnect();
        string GetTransportName();
        string ReadProductName();
        Version ReadFirmwareVersion();
        Version ReadDongleFirmwareVersion();
        string ReadHardwareVersion();
        string ReadDongleHardwareVersion();
        int ReadSerialNumber();
        int ReadDongleSerialNumber();
        event EventHandler<BatteryStatus> BatteryStatusChanged;
        event EventHandler<DeviceConnection> ConnectionStatusChanged;
        event EventHandler DeviceOff;
        BatteryStatus ReadBatteryStatus();
        DeviceConnection ReadConnectionStatus();
    }
}
