using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Syrora.MpHal.Ninjago.Protocol.UTL;

/// <summary>
/// UtlService is a high-level service for handling the UTL transport protocol adaptation
/// over GATT.
/// </summary>
internal sealed class UtlService : IUtlService
{
    private readonly IUtlGattChannel gattChannel;
    private bool disposed;

    /// <summary>
    /// Connection supervision timeout in seconds. Hardsetting this in the FW.
    /// </summary>
    public static TimeSpan DefaultSupervisionTimeout { get; } = TimeSpan.FromSeconds(3);

    /// <summary>
    /// Does not check for null; every member forwards to the channel, so a null channel only fails
    /// on first use.
    /// </summary>
    public UtlService(IUtlGattChannel utlGattChannel)
    {
        gattChannel = utlGattChannel;
    }

    /// <inheritdoc cref="IUtlAdaptation.SendAsync" />
    public Task SendAsync(byte[] data)
    {
        return gattChannel.SendUtlMessageAsync(data);
    }

    /// <inheritdoc cref="IUtlAdaptation.DisconnectAsync" />
    public Task DisconnectAsync()
    {
        return gattChannel.CloseChannelAsync();
    }

    /// <inheritdoc cref="IUtlAdaptation.EnsureOpenChannelAsync" />
    public Task EnsureOpenChannelAsync(IUtlPduReceiver<byte[]> utlPduReceiver,
        int maxNumberOfChannels, IEnumerable<UtlChannelStatus> lastKnownChannelStatus)
    {
        // Offers channel indices 0 to maxNumberOfChannels - 1; for example 3 gives 0, 1 and 2, and
        // 0 gives an empty range.
        return gattChannel.OpenChannelAsync(utlPduReceiver, Enumerable.Range(0, maxNumberOfChannels),
            lastKnownChannelStatus);
    }

    /// <inheritdoc cref="IUtlAdaptation.AuthenticateAsync" />
    public Task<bool> AuthenticateAsync()
    {
        return gattChannel.AuthenticateChannelAsync();
    }

    /// <inheritdoc cref="IUtlAdaptation.SetKeepAlivePeriodAsync"/>
    public Task SetKeepAlivePeriodAsync(TimeSpan keepAlivePeriod)
    {
        return gattChannel.SetKeepAlivePeriodAsync(keepAlivePeriod);
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    private void Dispose(bool disposing)
    {
        // Non-short-circuit AND, but both operands are plain booleans so the result is the same as
        // &&. The channel is disposed at most once, only when called from Dispose().
        if (!disposed & disposing)
        {
            gattChannel?.Dispose();
        }

        // Set even when disposing is false, so a later Dispose(true) will not dispose the channel.
        disposed = true;
    }
}
