using System;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Entry point to the Aurora device's PIF2, SPI and connection interfaces.
    /// </summary>
    public interface IAurora
    {
        IAuroraPif2 GetAuroraPif2 { get; }

        IAuroraSpi GetAuroraSpi { get; }

        IAuroraConnection GetAuroraConnection { get; }

        void ReconnectNotification();
    }

    /// <summary>
    /// The Aurora connection interface. The interface for managing connections to the Aurora device - at the moment it is primarily the Aurora calls that relate to pairing.
    /// </summary>
    /// <remarks>
    /// This interface may acquire additional functions as the use-cases develop.
    /// </remarks>
    public interface IAuroraConnection
    {
        bool ClearPairings();
    }

    /// <summary>
    /// Progress and cancellation for the long RAM and NV RAM transfers go through the given
    /// BackgroundWorker.
    /// </summary>
    public interface IAuroraPif2
    {
        void Open();
        void Close();
        void Reset();
        void RunFromRam();
        void RunFromRom();
        void RunFromNvRam();
        byte[] GetId();
        void GetStatus(out byte pif2Status, out string description);
        void WriteRam(byte[] route, UInt16 offset, byte[] data, System.ComponentModel.BackgroundWorker Worker);
        byte[] ReadRam(byte[] route, UInt16 offset, UInt16 length, System.ComponentModel.BackgroundWorker Worker);
        void WriteNvRam(byte[] buffer, UInt32 address, System.ComponentModel.BackgroundWorker Worker);
        byte[] ReadNvRam(UInt32 start, UInt32 length, System.ComponentModel.BackgroundWorker Worker);
        byte[] ReadNvRam(System.ComponentModel.BackgroundWorker Worker);
        void ClearOpQueue();
    }

    /// <summary>
    /// Each query returns false when the value could not be read; the out values are then not
    /// meaningful.
    /// </summary>
    public interface IAuroraSpi
    {
        bool SpiGetId(out byte[] data);
        bool GetSpiStatus(out UInt32 status0, out UInt32 status1);
        bool ReadSystemStatus(out byte status);
        void Start();
        void Stop();
    }
}
