/*
 * Brings an Aurora chip from Uninitialized into the ConnectedUnlocked interactive mode, choosing
 * between a fresh connection and a reconnection from the connection options. Both paths open the
 * medium connection, disable bonding and perform a minimal initialization. Each sets ChipMode to
 * "ConnectedUnlocked" only once its earlier steps have succeeded. On any failure inside the try
 * block, each path restores the earlier ChipMode and rethrows. A reconnection is accepted only for
 * the DeviceUpdate reconnect type.
 */
using System;
using System.Threading.Tasks;
using Syrora.MpHal;
using Syrora.MpHal.ChipService.TransitionStrategy;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

/// <summary>
/// Handles the <see cref="ChipControllerState.Uninitialized" /> <-> <see cref="ChipControllerState.ConnectedUnlocked" /> state
/// transition.
/// </summary>
internal class UninitializedToInteractiveTransitionAurora : TransitionStrategyBase
{
    /// <summary>
    /// Kept here because the base constructor takes no connection options. It may be null, which
    /// selects a fresh connection.
    /// </summary>
    protected readonly ConnectionOptions? connectionOptions;
    public UninitializedToInteractiveTransitionAurora(SessionType sessionType, InstrumentDetails instrumentDetails, ConnectionOptions? connectionOptions, DisconnectOptions disconnectOptions,
        IExecutionContextGeneral executionContext, IMediumSession mediumSession, IPricePointVerification pricePointVerification, ILoggerProvider loggerProvider)
        : base(sessionType, instrumentDetails, disconnectOptions, executionContext, mediumSession,
            pricePointVerification, loggerProvider)
    {
        this.connectionOptions = connectionOptions;
    }

    public override async Task TransitionAsync()
    {
        if (IsReconnection())
        {
            await Reconnect().ConfigureAwait(false);
        }
        else
        {
            await Connect().ConfigureAwait(false);
        }
    }

    private async Task Connect()
    {
        await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);
        // The mode is changed only as the last step of the try block, so restoring the captured
        // value undoes it, along with any mode change the awaited steps make.
        var originalChipMode = ExecutionContext.ChipMode;
        try
        {
            await ExecutionContext.UpdateBondingAsync(BondingOption.BondingDisabled).ConfigureAwait(false);
            await ExecutionContext.InitializeMinimalAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
            await ExecutionContext.WaitForInstrumentReadyAsync(VerifyInstrumentOptions.InstrumentType, true).ConfigureAwait(false);
            ExecutionContext.ChipMode = "ConnectedUnlocked";
        } // Preserve current exception if one is thrown in the catch-block
#pragma warning disable CA1031 // Do not catch general exception types
        catch (Exception)
#pragma warning restore CA1031 // Do not catch general exception types
        {
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }

    /// <summary>
    /// Public, unlike Connect, and it does not call IsReconnection itself; it takes its reconnect
    /// type from connectionOptions.
    /// </summary>
    public async Task Reconnect()
    {
        // Reconnection passes ConnectOptions with SkipRetry set, while Connect uses the
        // parameterless overload.
        var connectOptions = new ConnectOptions { SkipRetry = true };
        await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync(connectOptions).ConfigureAwait(false);
        var originalChipMode = ExecutionContext.ChipMode;
        try
        {
            await ExecutionContext.UpdateBondingAsync(BondingOption.BondingDisabled).ConfigureAwait(false);

            switch (connectionOptions?.ReconnectType)
            {
                case ReconnectType.DeviceUpdate:
                    // Unlike Connect, the minimal initialization here gets no HIID data, and there
                    // is no wait for instrument readiness.
                    await ExecutionContext.InitializeMinimalAsync().ConfigureAwait(false);
                    ExecutionContext.ChipMode = "ConnectedUnlocked";
                    Logger?.Debug(() => $"Reconnect done: {connectionOptions.ReconnectType}");
                    break;
                // CriticalUpdate is rejected explicitly here, while the SoPi counterpart accepts
                // only that type. The throw is caught below, which logs it, restores ChipMode and
                // rethrows.
                case ReconnectType.CriticalUpdate:
                    Logger?.Debug(()=> $"Invalid ReconnectType: {connectionOptions.ReconnectType}, expected: {ReconnectType.DeviceUpdate}");
                    throw new ChipServiceException($"Invalid ReconnectType: {connectionOptions.ReconnectType}, expected: {ReconnectType.DeviceUpdate}");
                default:
                    Logger?.Debug(()=> $"Invalid ReconnectType: {connectionOptions.ReconnectType}, expected: {ReconnectType.DeviceUpdate}");
                    throw new ChipServiceException($"Invalid ReconnectType: {connectionOptions.ReconnectType}, expected: {ReconnectType.DeviceUpdate}");
            }
        } // Preserve current exception if one is thrown in the catch-block
#pragma warning disable CA1031 // Do not catch general exception types
        catch (Exception ex)
#pragma warning restore CA1031 // Do not catch general exception types
        {
            Logger?.Debug(() => "Reconnect failed: " + ex.Message);
            ExecutionContext.ChipMode = originalChipMode;
            throw;
        }
    }

    /// <summary>
    /// Example: null options or ReconnectType None lead to Connect, while DeviceUpdate or
    /// CriticalUpdate lead to Reconnect, where only DeviceUpdate succeeds.
    /// </summary>
    private bool IsReconnection() =>  connectionOptions is not null && connectionOptions.ReconnectType != ReconnectType.None;
}
