/*
 * Moves a Wfu instrument from uninitialized into a device update session. It connects the medium,
 * rejects a price point mismatch, forces the chip mode to DeviceUpdate, initializes the context,
 * waits for readiness and opens an update session with the token from ConnectionOptions. When
 * discovery finds a high-speed capable service, it then switches to high-speed programming mode
 * through the base class.
 */
using System.Threading.Tasks;

namespace Syrora.MpHal.ChipService.TransitionStrategy
{

    internal class UninitializedToDeviceUpdateTransition : TransitionSopiStrategy
    {

        public UninitializedToDeviceUpdateTransition(SessionType sessionType, InstrumentDetails instrumentDetails, ConnectionOptions connectionOptions, DisconnectOptions disconnectOptions,
            IExecutionContextGeneral executionContext, IMediumSession mediumSession,
            IPricePointVerification pricePointVerification,
            LoggingInterface.ILoggerProvider loggerProvider)
            : base(sessionType, instrumentDetails, connectionOptions, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
        {
        }

        override public async Task TransitionAsync()
        {
            await ExecutionContext.ChipChannel.ConnectMediumConnectionAsync().ConfigureAwait(false);
            // Throws before the mode is captured or changed, so this failure needs no restore. The
            // medium is already connected at that point.
            PricePointVerification.Verify(InstrumentDetails);

            var previousChipMode = ExecutionContext.ChipMode;

            // Any mode other than DeviceUpdate, Normal included, is replaced by DeviceUpdate. The
            // previous mode is restored on failure.
            if (ExecutionContext.ChipMode != ChipMode.DeviceUpdate)
            {
                ExecutionContext.ChipMode = ChipMode.DeviceUpdate;
            }

            try
            {
                await ExecutionContext.InitializeAsync(InstrumentDetails.HiidData).ConfigureAwait(false);
                await ExecutionContext.WaitForInstrumentReadyAsync().ConfigureAwait(false);

                await ExecutionContext.OpenUpdateSession(InstrumentDetails.GetSerialNumber(), ConnectionOptions.UpdateToken).ConfigureAwait(false);

                // Failures inside the high-speed switch are restored by the same catch, except a
                // failed first mode command, which the base class logs and swallows.
                if (await CheckDfuServerHighSpeedSupportAsync().ConfigureAwait(false))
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
}
