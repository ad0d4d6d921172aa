/*
 * Tracks server and client credits. A client credit is taken through a Try call that reports
 * success and is given back by adding. Server credits are added and decremented asynchronously
 * under a timeout and cancellation token.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL
{
    internal interface IBluetoothLECreditStore
    {
        int AvailableServerCredits { get; }
        int AvailableClientCredits { get; }

        bool TryDecrementAvailableClientCredits();
        Task AddAvailableServerCredits(int credits);
        void AddAvailableClientCredits(int creditsToReturn);
        Task DecrementServerCredits(TimeSpan retrieveCreditTimeout, CancellationToken cancellationToken);
        Task<byte> DiscardCredits(byte creditsToDiscard);
    }
}
