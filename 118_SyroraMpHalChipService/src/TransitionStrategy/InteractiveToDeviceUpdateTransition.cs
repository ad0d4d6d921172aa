/*
 * Moves the chip from interactive use into a device-update session. The mode is set to
 * "DeviceUpdate" before any step. The chip is then initialized with the HIID data and, after a
 * readiness wait, the update session is opened. High-speed mode is entered only when the DFU
 * server check reports support. Any failure restores the entry mode and rethrows.
 */
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class InteractiveToDeviceUpdateTransition : TransitionSopiStrategy
{
    public InteractiveToDeviceUpdateTransition(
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
        var previousChipMode = ExecutionContext.ChipMode;

        ExecutionContext.ChipMode = "DeviceUpdate";

        try
        {
            await ExecutionContext.InitializeAsync(InstrumentDetails.HiidData).ConfigureAwait(false);

            await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

            // This runs after initialization and the readiness wait, using the serial number and
            // the connection options' update token.
            await ExecutionContext.OpenUpdateSession(InstrumentDetails.GetSerialNumber(), ConnectionOptions.UpdateToken).ConfigureAwait(false);

            var checkResult = await CheckDfuServerHighSpeedSupportAsync().ConfigureAwait(false);

            if (checkResult)
            {
                await EnterHighSpeedModeAsync(InstrumentDetails.GetSerialNumber()).ConfigureAwait(false);
            }
        }
        catch
        {
            ExecutionContext.ChipMode = previousChipMode;
            throw;
        }
    }
}
