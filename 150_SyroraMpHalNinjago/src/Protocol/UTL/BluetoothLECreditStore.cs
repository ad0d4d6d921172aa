/*
 * Tracks two flow-control credit pools for a Bluetooth LE link. Client credits are a plain counter
 * under a lock; it starts at the configured maximum, drops by one per use and is refilled when
 * credits are returned. Server credits are held as one queued token per credit, so callers can
 * await one asynchronously. Tokens are deposited by AddAvailableServerCredits and consumed by
 * DecrementServerCredits or drained by DiscardCredits. The first deposit switches the wait timeout
 * from the connection timeout to the per-call timeout.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Dataflow;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

internal sealed class BluetoothLECreditStore : IBluetoothLECreditStore
{
    private readonly IUtlServiceConfigurationProvider configurationProvider;
    /// <summary>
    /// Each queued item stands for one server credit and its value is always 1, so Count is the
    /// number of server credits available.
    /// </summary>
    private readonly BufferBlock<int> availableServerCredits = new BufferBlock<int>();
    private readonly object communicationLock = new();
    private readonly ILogger? logger;
    private readonly Stopwatch stopwatchCredits = new();
    /// <summary>
    /// Set by the first positive deposit; until then DecrementServerCredits waits with
    /// ConnectionCreditTimeout instead of the caller's timeout.
    /// </summary>
    private bool initialCreditsReceived;
    private int availableClientCredits;

    public BluetoothLECreditStore(IUtlServiceConfigurationProvider configurationProvider)
    {
        this.configurationProvider = configurationProvider;
        this.availableClientCredits = configurationProvider.MaxClientCredits;
        this.logger = LoggerProvider.Instance?.GetLogger<BluetoothLECreditStore>();
    }

    public int AvailableClientCredits => this.availableClientCredits;

    public int AvailableServerCredits => this.availableServerCredits.Count;

    public async Task AddAvailableServerCredits(int credits)
    {
        // Zero or negative deposits are ignored and do not mark the initial credits as received.
        if (credits <= 0)
        {
            return;
        }

        this.initialCreditsReceived = true;
        // One item is queued per credit, so depositing 3 credits raises Count by 3 and lets three
        // waiters each take one.
        for (int i = 0; i < credits; i++)
        {
            bool added = await this.availableServerCredits.SendAsync(1).ConfigureAwait(false);
            if (!added)
            {
                // It is very unexptected that a Credit cannot be added
                throw new InvalidOperationException("Credit could not be added to credit store");
            }
        }

        this.logger?.Debug(() => $"Deposited {credits} server credits. Channel has {this.availableServerCredits.Count}");
    }

    public bool TryDecrementAvailableClientCredits()
    {
        lock (this.communicationLock)
        {
            // The counter never goes below zero; a caller that gets false must hold off until
            // credits are returned.
            if (this.availableClientCredits <= 0)
            {
                return false;
            }

            this.availableClientCredits--;
            return true;
        }
    }

    public void AddAvailableClientCredits(int credits)
    {
        lock (this.communicationLock)
        {
            if (credits <= 0)
            {
                return;
            }

            // Example: with a maximum of 8 and 6 available, returning 3 would reach 9, so it
            // throws and the count stays at 6.
            if (this.availableClientCredits + credits > this.configurationProvider.MaxClientCredits)
            {
                // It is very unexpected that the count of returned credits are incorrect.
                throw new NinjagoException(
                    ErrorId.InstrumentOperationFailed,
                    false,
                    $"The client credits must not exceed the max client credits: {this.configurationProvider.MaxClientCredits} ");
            }

            this.availableClientCredits += credits;
            this.logger?.Debug(() => $"Returning {credits} client credits to the HI. Available client credits {this.availableClientCredits}");
        }
    }

    public async Task DecrementServerCredits(
        TimeSpan retrieveCreditTimeout,
        CancellationToken cancellationToken)
    {
        TimeSpan timeout = retrieveCreditTimeout;
        if (this.logger?.IsDebugEnabled ?? false)
        {
            this.logger?.Debug($"Trying to withdraw credits.");
            this.stopwatchCredits.Restart();
        }

        // If the initial credits have not been received then use the longer timeout
        if (!this.initialCreditsReceived)
        {
            timeout = this.configurationProvider.ConnectionCreditTimeout;
        }

        // Takes one credit token; throws TimeoutException if none arrives in time, or
        // OperationCanceledException on cancellation.
        await this.availableServerCredits.ReceiveAsync(timeout, cancellationToken).ConfigureAwait(false);
        this.logger?.Debug(() =>$"Server credit available in {this.stopwatchCredits.Elapsed.TotalMilliseconds} ms. Remaining credits {this.availableServerCredits.Count}.");
    }

    public async Task<byte> DiscardCredits(byte creditsToDiscard)
    {
        // Drains up to creditsToDiscard tokens without waiting. A zero timeout throws
        // TimeoutException as soon as the buffer is empty, which ends the loop and returns the
        // number removed, e.g. asking for 5 with 2 queued returns 2.
        byte creditsDiscarded = 0;
        try
        {
            while (creditsDiscarded < creditsToDiscard)
            {
                await this.availableServerCredits.ReceiveAsync(TimeSpan.Zero).ConfigureAwait(false);
                creditsDiscarded++;
            }

            return creditsDiscarded;
        }
        catch (TimeoutException)
        {
            this.logger?.Debug(() => $"Failed to discard all {creditsToDiscard} credits. Credits discarded: {creditsDiscarded}.");
            return creditsDiscarded;
        }
    }
}
