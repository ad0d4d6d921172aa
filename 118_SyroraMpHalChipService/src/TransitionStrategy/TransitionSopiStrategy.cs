/*
 * Base for the Sopi transitions that move a Wfu instrument into or out of high-speed programming
 * mode. Each switch sends the mode command under the GattDisconnectsExpected error filter. A
 * failure of that first command is logged and swallowed. On success, the chip accessor is
 * reconnected, a session is reopened and the same command is sent again. Whether the switch
 * happens, and which session is reopened, is decided from the runtime type of the concrete
 * subclass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;

namespace Syrora.MpHal.ChipService.TransitionStrategy
{
    internal abstract class TransitionSopiStrategy : TransitionStrategyBase
    {

        private const int DfuServiceIdentification = 0x200000A;
        protected readonly ConnectionOptions ConnectionOptions;
        /// <summary>
        /// Applied only on the path into an exclusive Sopi session, right after reconnecting.
        /// </summary>
        protected readonly TimeSpan KeepAlivePeriod = TimeSpan.FromSeconds(2);

        protected TransitionSopiStrategy(
            SessionType sessionType,
            InstrumentDetails instrumentDetails,
            ConnectionOptions connectionOptions,
            DisconnectOptions disconnectOptions,
            IExecutionContextGeneral executionContext,
            IMediumSession mediumSession,
            IPricePointVerification pricePointVerification,
            LoggingInterface.ILoggerProvider loggerProvider)
            : base(sessionType, instrumentDetails, disconnectOptions, executionContext, mediumSession, pricePointVerification, loggerProvider)
        {
            ConnectionOptions = connectionOptions;
        }

        /// <summary>
        /// The caller creates the task, which has already started its command, before passing it
        /// here. An exception from it is logged at debug level when a logger exists and becomes
        /// false, so callers skip the follow-up steps instead of failing.
        /// </summary>
        protected async Task<bool> TryToChangeHighSpeedProgrammingModeAsync(Task hiCommand)
        {
            try
            {
                await hiCommand.ConfigureAwait(false);
                return true;
            }
            catch (Exception e)
            {

                Logger?.Debug(() => $"{nameof(TryToChangeHighSpeedProgrammingModeAsync)} failed with exception: {e}");
                return false;
            }
        }

        protected async Task EnterHighSpeedModeAsync(string serialNumber = null)
        {
            bool isTransitionToDeviceUpdate = IsTransitionToDeviceUpdate();
            var isTransitionToExclusiveSopi = IsTranstionToExclusiveSopi();

            // Device update transitions always attempt the switch, while exclusive Sopi
            // transitions attempt it only when ConnectionOptions asks for it. Because of
            // short-circuiting, that option is read only for them. Any other subclass returns
            // without doing anything.
            if (isTransitionToDeviceUpdate || (isTransitionToExclusiveSopi && ConnectionOptions.EnterHighSpeedProgrammingMode))
            {
                using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
                {
                    if (await TryToChangeHighSpeedProgrammingModeAsync(ExecutionContext.EnterHighSpeedProgrammingModeAsync(true, true)).ConfigureAwait(false))
                    {
                        await ExecutionContext.ReconnectAndInitializeChipAccessorAsync().ConfigureAwait(false);

                        if (isTransitionToExclusiveSopi)
                        {
                            await ExecutionContext.SetKeepAlivePeriodAsync(KeepAlivePeriod).ConfigureAwait(false);
                            await ExecutionContext.OpenHiSessionAsync(SessionType).ConfigureAwait(false);
                            // EnterLocked set to true passes false here, so unregistering is
                            // allowed only for unlocked connections.
                            var canUnregister = !ConnectionOptions.EnterLocked;
                            await ExecutionContext.PrepareConnectedHiAsync(InstrumentDetails, canUnregister).ConfigureAwait(false);
                        }
                        else if (isTransitionToDeviceUpdate)
                        {
                            // UninitializedToDeviceUpdateTransition passes the instrument's serial
                            // number here, while the parameter itself defaults to null.
                            await ExecutionContext.OpenUpdateSession(serialNumber, ConnectionOptions.UpdateToken).ConfigureAwait(false);
                        }
                        // The enter command is sent a second time, once the session is reopened on
                        // the reconnected accessor. Unlike the first attempt, a failure here
                        // propagates.
                        await ExecutionContext.EnterHighSpeedProgrammingModeAsync(true, true).ConfigureAwait(false);
                    }
                }
            }
        }

        protected async Task ExitHighSpeedModeAsync()
        {
            using (MediumSession.ApplyCommunicationErrorFilter(ExecutionContext.Port, CommunicationErrorFilters.GattDisconnectsExpected))
            {
                if (await TryToChangeHighSpeedProgrammingModeAsync(ExecutionContext.ExitHighSpeedProgrammingModeAsync()).ConfigureAwait(false))
                {
                    await ExecutionContext.ReconnectAndInitializeChipAccessorAsync().ConfigureAwait(false);

                    // DeviceUpdateToUninitializedTransition reopens an update session with the
                    // token from DisconnectOptions. Every other subclass reopens a normal session
                    // of its SessionType.
                    if (this is DeviceUpdateToUninitializedTransition)
                    {
                        await ExecutionContext.OpenUpdateSession(InstrumentDetails.GetSerialNumber(), DisconnectOptions.UpdateToken).ConfigureAwait(false);
                    }
                    else
                    {
                        await ExecutionContext.OpenHiSessionAsync(SessionType).ConfigureAwait(false);
                    }
                    await ExecutionContext.ExitHighSpeedProgrammingModeAsync().ConfigureAwait(false);
                }
            }
        }

        protected async Task<bool> CheckDfuServerHighSpeedSupportAsync()
        {
            ICollection<ServiceInfo> services = await ExecutionContext.ChipChannel.ServiceDiscovery().ConfigureAwait(false);

            // True when any discovered service has that id and a version strictly above 1.0. For
            // example, 1.1 or 1.0.1 qualifies, exactly 1.0 does not, and an empty discovery result
            // gives false.
            return services.Any(s => s.Id == DfuServiceIdentification && s.Version > new System.Version(1, 0));
        }

        private bool IsTranstionToExclusiveSopi()
        {
            return this is InteractiveToExclusiveTransitionSopi || this is UninitializedToExclusiveTransitionSopi;
        }

        private bool IsTransitionToDeviceUpdate()
        {
            return this is InteractiveToDeviceUpdateTransition || this is UninitializedToDeviceUpdateTransition || this is ExclusiveToDeviceUpdateTransition;
        }
    }
}
