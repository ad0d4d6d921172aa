/*
 * Shared helpers for the device update processors. They send the boot and confirm-application
 * requests, reconnect and reinitialize after the device restarts, probe the DFU service version
 * and enter high-speed programming. Subclasses call these from ProcessCommandAsync and use
 * MillisecondsDelayAfterCommand to wait after requests that can restart the device. The logger is
 * null when no provider is given.
 */
using System.Threading.Tasks;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.Ninjago;
using Syrora.MpHal.Ninjago.Logical;
using Syrora.MpHal.MediumService;
using System;
using System.Linq;

namespace Syrora.MpHal.ChipService.CommandProcessors.DeviceUpdate;

abstract class DeviceUpdateChipCommandProcessorBase : OperationChipCommandProcessor
{
    /// <summary>
    /// Service id looked up in service discovery to decide high-speed support.
    /// </summary>
    private const int DfuServiceIdentification = 0x200000A;
    private const int DelayBeforeConnectingToMedium = 5000;
    private const int ConnectingToMediumTimeout = 25000;
    private const int ApplicationTimeout = 25000;

    /// <summary>
    /// Passed to Task.Delay, so 15000 means 15 seconds.
    /// </summary>
    private protected const int MillisecondsDelayAfterCommand = 15000;

    protected ILogger Logger { get; }

    protected DeviceUpdateChipCommandProcessorBase(ILoggerProvider loggerProvider)
    {
        Logger = loggerProvider?.GetLogger<DeviceUpdateChipCommandProcessorBase>();
    }

    /// <summary>
    /// Sends boot_hi with the update token and the application id as text, and returns the reply
    /// task for the caller to await.
    /// </summary>
    protected Task<System.Collections.Generic.IDictionary<string, object>> ExecuteBootHiAsync(
        CommandProcessorParamsOperation context, 
        byte[] updateToken, 
        Syrora.MpHal.ChipService.ChipCommands.HiApplicationId application)
    {
        return context.ExecutionContext.ExecuteHiCommandAsync(
            "dfu_server.boot_hi",
            new System.Collections.Generic.Dictionary<string, object>
            {
                ["update_token"] = updateToken,
                ["application_type"] = application.ToString()
            });
    }

    /// <summary>
    /// Reconnects, checking only the application id, then reinitializes the execution context with
    /// the HIID data of the instrument detected on this port, and then runs action. If any step
    /// throws a MediumException or ChipServiceException, the whole sequence runs once more from the
    /// reconnect, and a failure in that second pass propagates. Because of this retry, action can
    /// run twice.
    /// </summary>
    protected async Task ExecuteAfterRebootAsync(CommandProcessorParamsOperation context, Func<Task> action)
    {
        try
        {
            await context.ExecutionContext.ReconnectAsync(
                    VerifyInstrumentOptions.OnlyCheckApplicationId,
                    DelayBeforeConnectingToMedium,
                    ConnectingToMediumTimeout,
                    ApplicationTimeout).ConfigureAwait(false);

            await context.ExecutionContext.InitializeAsync(
                context.MediumSession.SessionData.DetectedInstruments[context.ExecutionContext.Port].HiidData).ConfigureAwait(false);

            await action().ConfigureAwait(false);
        }
        catch (Exception ex) when (ex is MediumException || ex is ChipServiceException)
        {
            Logger?.Error("Reconnection to HI failed, trying again", ex);
            await context.ExecutionContext.ReconnectAsync(
                VerifyInstrumentOptions.OnlyCheckApplicationId,
                DelayBeforeConnectingToMedium,
                ConnectingToMediumTimeout,
                ApplicationTimeout).ConfigureAwait(false);

            await context.ExecutionContext.InitializeAsync(
                context.MediumSession.SessionData.DetectedInstruments[context.ExecutionContext.Port].HiidData).ConfigureAwait(false);

            await action().ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Inside the expected-GATT-disconnect filter, asks for high-speed programming with streaming
    /// disabled and other connections dropped. When that first request completes, the method
    /// reconnects, reinitializes chip access, reopens the update session with the given serial
    /// number and token, and sends the same request again. When the request fails with
    /// EncryptionDesynced, nothing more is done.
    /// </summary>
    protected async Task EnterHighSpeedModeAsync(string serialNumber, Guid updateToken, IExecutionContextExclusive executionContext, IMediumSession mediumSession)
    {
        using (mediumSession.ApplyCommunicationErrorFilter(
                   executionContext.Port,
                   CommunicationErrorFilters.GattDisconnectsExpected))
        {
            var shouldReopenUpdateSession = await TryToChangeHighSpeedProgrammingModeAsync(
                executionContext.EnterHighSpeedProgrammingModeAsync(
                    disableStreaming: true,
                    disconnectOthers: true)).ConfigureAwait(false);

            if (shouldReopenUpdateSession)
            {
                await executionContext.ReconnectAndInitializeChipAccessorAsync().ConfigureAwait(false);

                await executionContext.OpenUpdateSession(
                    serialNumber,
                    updateToken).ConfigureAwait(false);

                await executionContext.EnterHighSpeedProgrammingModeAsync(
                    disableStreaming: true,
                    disconnectOthers: true).ConfigureAwait(false);
            }
        }
    }

    protected async Task<bool> CheckDfuServerHighSpeedSupportAsync(CommandProcessorParamsOperation context)
    {
        var services = await context.ExecutionContext.ChipChannel.ServiceDiscovery().ConfigureAwait(false);
        // A DFU service at version 1.1 qualifies and one at 1.0 does not; a different service id
        // never does.
        return services.Any(s => s.Id == DfuServiceIdentification && s.Version > new Version(1, 0));
    }

    /// <summary>
    /// Awaits the given request and returns true on success, or false when it fails with the
    /// EncryptionDesynced legacy error. Any other exception is logged at debug level and rethrown
    /// unchanged.
    /// </summary>
    async Task<bool> TryToChangeHighSpeedProgrammingModeAsync(Task hiCommand)
    {
        try
        {
            await hiCommand.ConfigureAwait(false);
            return true;
        }
        catch (NinjagoException ex) when (ex.LegacyError == LegacyErrorId.EncryptionDesynced)
        {
            return false;
        }
        catch (Exception e)
        {
            Logger.Debug(() => $"{nameof(TryToChangeHighSpeedProgrammingModeAsync)} failed with exception: {e}");
            throw;
        }
    }

    /// <summary>
    /// Sends confirm_application with the update token and the application id as text; the caller
    /// awaits it and handles its failures.
    /// </summary>
    private protected Task<System.Collections.Generic.IDictionary<string, object>> ExecuteConfirmApplicationAsync(
        CommandProcessorParamsOperation context, 
        byte[] updateToken, 
        Syrora.MpHal.ChipService.ChipCommands.HiApplicationId application)
    {
        return context.ExecutionContext.ExecuteHiCommandAsync(
            "dfu_server.confirm_application",
            new System.Collections.Generic.Dictionary<string, object>
            {
                ["update_token"] = updateToken,
                ["application_type"] = application.ToString()
            });
    }
}
