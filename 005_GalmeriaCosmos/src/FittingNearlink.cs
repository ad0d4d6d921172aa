using System;

namespace Galmeria.Cosmos
{
    public delegate void NeckloopChanged(bool connected);
    public delegate void PowerChanged(bool isOn);
    public delegate void NearLinkConnectionChanged(NearLinkLinkStatus status);

    public enum Side
    {
        Left = 0,
        Right = 1,
        // Names the callers use.
        LEFT_SIDE = Left, RIGHT_SIDE = Right,
    }

    public enum SendReceiveAsyncStatus
    {
        Success = 0,
        BadID = 1,
        PowerOff = 2,
        Failed = 3,
        // Names the callers use.
        OK = Success, Busy = 4, QueueFull = 5, AsyncInProgress = 6, NoNearlink = 7, Error = 8,
    }

    /// <summary>
    /// Asynchronous fitting link; each request is matched to its reply by a byte id.
    /// </summary>
    public interface IFittingNearlink
    {
        /// <summary>
        /// The number of resends before a request fails; it fits in one byte.
        /// </summary>
        Byte NumberOfRetries { get; set; }
        int QueueSize { get; }
        /// <summary>
        /// Queues a request expecting the given number of responses and returns at once; the id
        /// must match the later SendReceiveComplete call.
        /// </summary>
        bool SendReceiveAsync(byte id, NearlinkTx txMessage, byte responses, out SendReceiveAsyncStatus Status); //non blocking send
        bool SendReceiveComplete(byte id, out NearlinkRx rxMessage, out NearlinkStatus status); //blocking send, completes send receive, if not complete does SendReceiveAsync
        /// <summary>
        /// Clear the history between sessions so that a reused id does not match an old reply.
        /// </summary>
        void Flush(); //clears out the response history 
        bool SetPreambleLength(byte numberOfBits); //changes the number of preamble bits the nearlink requires
        /// <summary>
        /// Connects one side at a time; Left and Right are handled separately.
        /// </summary>
        bool ConnectHI(Side side, NLAddress address, out ConnectHIStatus Status);
        bool DisconnectHI(Side side, out DisconnectHIStatus Status);
        bool ReadLinkQuality(Side side, out NearLinkLinkStatus NLCS);
        event NearLinkConnectionChanged NearLinkConnectionChanged;
        /// <summary>
        /// Returns only the addresses that are connected now.
        /// </summary>
        bool GetConnectedHIAddresses(out NLAddress[] ConnectedHIAddresses);
    }
}
