/*
 * Ends a device-update session and drops the connection. When the DFU server check reports
 * high-speed support, high-speed mode is left first; then the update session is closed and the
 * base cleanup closes the connection. No chip mode is saved or restored, so a failure at any step
 * propagates with whatever state the earlier steps left.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class DeviceUpdateToUninitializedTransition : TransitionSopiStrategy
{
    public DeviceUpdateToUninitializedTransition(
        SessionType sessionType,
        InstrumentDetails instrumentDetails,
        ConnectionOptions connectionOptions,
        DisconnectOptions disconnectOptions,
        IExecutionContextGeneral executionContext,
        IMediumSession mediumSession,
        IPricePointVerification pricePointVerification,
        ILoggerProvider loggerProvider)
        : base(sessionType, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
    {
    }

    public override async Task TransitionAsync()
    {
        var checkResult = await CheckDfuServerHighSpeedSupportAsync().ConfigureAwait(false);

        if (checkResult)
        {
            await ExitHighSpeedModeAsync().ConfigureAwait(false);
        }

        await ExecutionContext.CloseUpdateSession(GetConnectionOptions()).ConfigureAwait(false);

        await CleanUpAndCloseConnectionAsync().ConfigureAwait(false);
    }

    /// <summary>
    /// Builds fresh options from the disconnect options' update token with KeepSopiSession forced
    /// off, instead of reusing the instance's connection options.
    /// </summary>
    private ConnectionOptions GetConnectionOptions()
    {
        return new ConnectionOptions()
        {
            UpdateToken = DisconnectOptions.UpdateToken,
            KeepSopiSession = false
        };
    }
}
