/*
 * Runs one detection at a time for a session: it reports Started, reads the medium parameters,
 * chooses a scanning strategy from them and lets it scan the ports. Exclusivity comes from the
 * detectionToken field, set by compare-and-exchange and cleared in the last finally, so an
 * overlapping call returns at once. Scan failures go to DetectError and are rethrown as
 * TaskCanceledException. Once a call holds the field, its finally block reports Completed, Aborted
 * or Failed through DetectStateChanged.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Globalization;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.LoggingInterface;
using Syrora.MpHal.MediumService;

namespace Syrora.MpHal.HIConnectionManager;

internal class DetectionController : IDetectionController
{
    private readonly IChipService chipService;
    private readonly IPortAdvertisementCallbackFactory callbackFactory;
    private readonly ILogger? logger;
    private readonly string sessionId;
    /// <summary>
    /// This is non-null while a detection is running and is shared by concurrent callers on the
    /// same instance.
    /// </summary>
    private DetectionToken? detectionToken;
    private readonly ILoggerProvider? loggerProvider;

    public DetectionController(IChipService chipService,
                               IPortAdvertisementCallbackFactory callbackFactory,
                               ILoggerProvider? loggerProvider,
                               string sessionId)
    {
        this.chipService = chipService;
        this.callbackFactory = callbackFactory;
        this.logger = loggerProvider?.GetLogger(this.GetType().ToString());
        this.loggerProvider = loggerProvider;
        this.sessionId = sessionId;
    }

    public async Task DetectAsync(IDetectionEventCallbackHandler detectionEventCallbackHandler,
                                  InstrumentScanMode scanMode,
                                  CancellationToken cancellationToken,
                                  string[]? knownBlePorts = null)
    {
        if (detectionEventCallbackHandler == null)
        {
            throw new ArgumentException("No event callback handler available");
        }

        // Every call creates and disposes a token, including a call that loses the race below.
        using var detectionToken = new DetectionToken(loggerProvider);

        // If another detection holds the field, this call returns without raising any state event
        // or error.
        var originalToken = Interlocked.CompareExchange(ref this.detectionToken, detectionToken, null);
        if (originalToken != null)
        {
            return;
        }


        // Stays Failed unless the detection completes or a cancellation path sets Aborted.
        var detectStatus = DetectionState.Failed;

        try
        {
            detectionEventCallbackHandler.DetectStateChanged(sessionId, DetectionState.Started);
            // This sits outside the inner try, so a failure here skips DetectError. A
            // TaskCanceledException passes straight through, anything else is logged and rethrown,
            // and the final state is Failed unless the token is cancelled.
            var mediumParameters = await chipService
                .RetrieveMediumParameterAsync(sessionId)
                .ConfigureAwait(false);

            try
            {
                using (logger?.CreatePerformanceSensor("HardwareAbstractionDetection", "DetectionController.DetectOnPortsAsync"))
                    await DetectOnPortsAsync(detectionEventCallbackHandler,
                                             mediumParameters,
                                             knownBlePorts,
                                             scanMode,
                                             detectionToken,
                                             cancellationToken)
                        .ConfigureAwait(false);
                if (cancellationToken.IsCancellationRequested)
                {
                    logger?.Debug("Aborting detection requested by user.");
                    detectStatus = DetectionState.Aborted;

                    // This throw is inside the inner try, so the OperationCanceledException
                    // handler below catches it and wraps it once more, since TaskCanceledException
                    // derives from that type.
                    throw new TaskCanceledException(
                        $"{nameof(DetectionController)}->{nameof(DetectAsync)} Aborting detection requested by user.");
                }

                detectStatus = DetectionState.Completed;
            }
            catch (OperationCanceledException e)
            {
                // Cancellation from the strategy sets Aborted and raises no DetectError.
                detectStatus = DetectionState.Aborted;
                throw new TaskCanceledException(
                    $"{nameof(DetectionController)}->{nameof(DetectAsync)} Aborting detection requested by user.",
                    e);
            }
            catch (AggregateException e) when (e.InnerExceptions.Any(ex => ex is OperationCanceledException))
            {
                detectStatus = DetectionState.Aborted;
                throw new TaskCanceledException(
                    $"{nameof(DetectionController)}->{nameof(DetectAsync)} Aborting detection requested by user.",
                    e);
            }
            catch (AggregateException e) when (e.InnerExceptions.Any(ex => ex is ChipServiceException))
            {
                // The first ChipServiceException among the inner exceptions is used for the
                // report. In this path detectStatus stays Failed, whereas the direct
                // ChipServiceException case below sets Aborted.
                var cse = (ChipServiceException)e.InnerExceptions.First(ex => ex is ChipServiceException);
                detectionEventCallbackHandler.DetectError(sessionId, cse.BusinessErrorId, cse.Message);
                throw new TaskCanceledException(
                    $"{nameof(DetectionController)}->{nameof(DetectAsync)} {cse.Message}", cse);
            }
            catch (ChipServiceException cse)
            {
                detectStatus = DetectionState.Aborted;
                detectionEventCallbackHandler.DetectError(sessionId, cse.BusinessErrorId, cse.Message);
                throw new TaskCanceledException(
                    $"{nameof(DetectionController)}->{nameof(DetectAsync)} {cse.Message}", cse);
            }
            catch (DetectionException e)
            {
                // Detection and medium errors are reported with their own business error id, and
                // the final state stays Failed.
                detectionEventCallbackHandler.DetectError(sessionId, e.BusinessErrorId, e.Message);
                throw new TaskCanceledException(
                    $"{nameof(DetectionController)}->{nameof(DetectAsync)} {e.Message}", e);
            }
            catch (MediumException e)
            {
                detectionEventCallbackHandler.DetectError(sessionId, e.BusinessErrorId, e.Message);
                throw new TaskCanceledException(
                    $"{nameof(DetectionController)}->{nameof(DetectAsync)} {e.Message}", e);
            }
            catch (Exception e)
            {
                // Any other exception is reported under the id mapped from ErrorId.Undefined, with
                // the full exception text as its message.
                detectionEventCallbackHandler.DetectError(sessionId, ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.Undefined),
                    e.ToString());
                throw new TaskCanceledException(
                    $"{nameof(DetectionController)}->{nameof(DetectAsync)} {e.Message}", e);
            }
        }
        catch (TaskCanceledException)
        {
            // TaskCanceledException from the handlers above passes through unlogged. The catch-all
            // below therefore logs only failures from steps outside the inner try.
            throw;
        }
        catch (Exception exception)
        {
            LogError(string.Format(CultureInfo.InvariantCulture,
                "DetectAsync failed for sessionId: {0}", sessionId), exception);
            throw;
        }
        finally
        {
            try
            {
                // A cancelled token forces Aborted even after a completed scan, so the reported
                // state follows the token.
                if (cancellationToken.IsCancellationRequested)
                {
                    detectStatus = DetectionState.Aborted;
                }
                detectionEventCallbackHandler.DetectStateChanged(sessionId, detectStatus);
            }
            finally
            {
                // The nested finally clears the field even if the state callback throws, so a
                // later DetectAsync is not locked out.
                Interlocked.Exchange(ref this.detectionToken, null);
            }
        }
    }

    private Task DetectOnPortsAsync(IDetectionEventCallbackHandler detectionEventCallbackHandler,
                                    MediumParameters mediumParameters,
                                    string[]? knownBlePorts,
                                    InstrumentScanMode scanMode,
                                    DetectionToken detectionToken,
                                    CancellationToken cancellationToken)
    {
        // The token builds at most one strategy. A null result means one was already built for
        // this token, and nothing is scanned.
        var strategy = detectionToken.CreateStrategy(() => CreateScanningStrategy(detectionEventCallbackHandler, mediumParameters, scanMode));
        return strategy != null
            ? strategy.StartAsync(sessionId, cancellationToken, knownBlePorts)
            : Task.CompletedTask;
    }

    private IScanningStrategy CreateScanningStrategy(
        IDetectionEventCallbackHandler detectionEventCallbackHandler, MediumParameters mediumParameters,
        InstrumentScanMode scanMode)
    {
        // A medium with a DetectionTimeout gets the timed strategy unless an indexed search is
        // requested. Otherwise the deterministic port scan is used, and it receives no logger
        // provider.
        if (mediumParameters.DetectionTimeout.HasValue && scanMode != InstrumentScanMode.IndexedSearch)
        {
            return new TimedScanningStrategy(chipService, callbackFactory, mediumParameters,
                detectionEventCallbackHandler, scanMode, loggerProvider);
        }

        return new DeterministicPortScanningStrategy(chipService, callbackFactory, mediumParameters,
            detectionEventCallbackHandler, scanMode);
    }

    /// <summary>
    /// Logs error.
    /// </summary>
    private void LogError(string logMessage, Exception? exception)
    {
        // This avoids the call when no logger exists or error logging is off.
        if (logger?.IsErrorEnabled == true)
        {
            if (exception == null)
            {
                logger?.Error(logMessage);
            }
            else
            {
                logger?.Error(logMessage, exception);
            }
        }
    }
}
