/*
 * Moves the chip from exclusive programming into a device-update session. Price-point verification
 * runs before the chip mode is captured, so a failure there leaves the mode untouched. The mode is
 * then set to "DeviceUpdate" up front. After that the controlled state is exited, the instrument
 * is verified, keep-alive is turned off and the update session is opened. Any failure restores the
 * previous mode and rethrows.
 */
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.ChipService.TransitionStrategy;

internal class ExclusiveToDeviceUpdateTransition : TransitionSopiStrategy
{
    public ExclusiveToDeviceUpdateTransition(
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
        PricePointVerification.Verify(InstrumentDetails);

        var previousChipMode = ExecutionContext.ChipMode;

        ExecutionContext.ChipMode = "DeviceUpdate";

        try
        {
            await ExecutionContext.ExitControlledStateAsync().ConfigureAwait(false);

            await ExecutionContext.VerifyInstrumentAsync(InstrumentDetails.HiidData).ConfigureAwait(false);

            await ExecutionContext.SetKeepAlivePeriodAsync(TimeSpan.Zero).ConfigureAwait(false);

            await ExecutionContext.OpenUpdateSession(InstrumentDetails.GetSerialNumber(), ConnectionOptions.UpdateToken).ConfigureAwait(false);

            // High-speed mode is entered only when the DFU server reports support; otherwise the
            // transition ends with the update session open.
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
