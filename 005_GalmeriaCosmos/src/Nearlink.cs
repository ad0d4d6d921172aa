/*
 * Declares the nearlink radio channel together with its CRC, protocol and status codes. The send
 * calls return a bool and an out NearlinkStatus. Received data is either polled with
 * GetNextReceived or taken through Receive with a UInt16 timeout, with ReceiveStart and
 * ReceiveStop alongside. GetLego2 returns the INearlinkLego2 memory-access layer.
 */
using System;
using System.Threading;
using Galmeria.Cosmos;
using System.Security.Cryptography;

namespace Galmeria.Cosmos
{
    /// <summary>
    /// Crc32 is an alias of CRC32, with the value 3.
    /// </summary>
    public enum NearlinkCrc
    {
        NA = 0,
        CRC8 = 1,
        CCITT = 2,
        CRC32 = 3,
        // Names the callers use.
        Crc32 = CRC32,
    }

    public enum NearlinkProtocol
    {
        ACK = 0,
        AUDIO = 1,
        DATA = 2,
        EXTENDED = 3,
        // Names the callers use.
        Isolated = 4,
    }

    /// <summary>
    /// Several names share a value: OK and RADIO_NO_ERROR equal Success (0), TimeOut and
    /// RADIO_TIMEOUT equal Timeout (3), OtherError equals Error (7), and RADIO_CRC_ERROR equals
    /// InvalidChecksum (8). A switch can list only one name for each value, because duplicate case
    /// labels do not compile.
    /// </summary>
    public enum NearlinkStatus
    {
        Success = 0,
        BadID = 1,
        Busy = 2,
        Timeout = 3,
        Noise = 4,
        PowerOff = 5,
        // Names the callers use.
        OK = Success, RADIO_NO_ERROR = Success, TimeOut = Timeout, RADIO_TIMEOUT = Timeout, TxError = 6, Error = 7, OtherError = Error, InvalidChecksum = 8, RADIO_CRC_ERROR = InvalidChecksum, NoData = 9, NoMoreRetries = 10, NoNearlink = 11, NoResponse = 12, RADIO_INCORRECT_ACKNOWLEDGE = 13, RADIO_SYNCH_COLLISION = 14, RADIO_UNEXPECTED_PREAMBLE = 15, Waiting = 16,
    }

    public interface INearlink
    {
        /// <summary>
        /// These two flags let a caller check whether receive and transmit are supported before it
        /// calls the receive or send methods.
        /// </summary>
        bool RxSupported { get; }
        bool TxSupported { get; }
        bool SetPreambleLength(byte numberOfBits);
        bool SendRaw(byte[] Payload, out NearlinkStatus status);
        bool Send(NearlinkTx txMessage, out NearlinkStatus status);
        bool SendReceive(NearlinkTx txMessage, out NearlinkRx rxMessage, out NearlinkStatus status);
        bool GetNextReceived(out NearlinkRx rxMessage, out NearlinkStatus status);
        bool Receive(UInt16 TimeOut, out ExtNearlinkRx ExtRXMessage, out NearlinkStatus status);
        bool ReceiveStart();
        bool ReceiveStop();
        INearlinkLego2 GetLego2();
    }
}
