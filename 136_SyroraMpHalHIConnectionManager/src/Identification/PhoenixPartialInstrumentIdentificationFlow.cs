/*
 * Identifies an instrument on a port from its update id. A non-empty update id builds a partial
 * instrument for the Aurora chip family, removes any detected-instrument entry the chip service
 * holds for the port, sets InstrumentDetected and reports it through the callback. An empty id
 * hands the port to NextFlow. A failed read is logged and reported through DetectError, and no
 * further flow runs.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager.Identification
{
    internal class PhoenixPartialInstrumentIdentificationFlow : IInstrumentIdentificationFlow
    {
        private readonly string sessionId;
        private readonly CancellationToken cancellationToken;
        private readonly IDetectionEventCallbackHandler detectionEventCallbackHandler;
        private readonly IChipService chipService;
        private readonly ILogger logger;
        private readonly IDetectedInstrumentBuilder detectedInstrumentBuilder;

        public bool InstrumentDetected { get; set; }

        public PhoenixPartialInstrumentIdentificationFlow(
            string sessionId,
            CancellationToken cancellationToken,
            IDetectionEventCallbackHandler detectionEventCallbackHandler,
            IChipService chipService,
            ILoggerProvider loggerProvider,
            IDetectedInstrumentBuilder detectedInstrumentBuilder)
        {
            this.sessionId = sessionId;
            this.cancellationToken = cancellationToken;
            this.detectionEventCallbackHandler = detectionEventCallbackHandler;
            this.chipService = chipService;
            this.logger = loggerProvider?.GetLogger(GetType().ToString());
            this.detectedInstrumentBuilder = detectedInstrumentBuilder;
        }

        public IInstrumentIdentificationFlow NextFlow { get; set; }

        public async Task ExecuteAsync(string port)
        {
            cancellationToken.ThrowIfCancellationRequested();

            // Every path out of the catch returns, so updateId is always assigned before it is
            // used after the try.
            Guid updateId;
            try
            {
                var response = await this.chipService.ExecuteChipCommandAsync(sessionId, port, new ReadUpdateIdChipCommand()).ConfigureAwait(false);
                var readUpdateIdResult = (ReadUpdateIdChipCommand)response;
                updateId = readUpdateIdResult.UpdateId;
            }
            catch (Exception ex)
            {
                var msg = string.Format(CultureInfo.InvariantCulture, "The identification of the hearing instrument failed on port: '{0}'", port);
                logger?.Error(msg, ex, nameof(this.ExecuteAsync));
                // The error is reported with the business id mapped from the undefined error id,
                // and detection stops without trying NextFlow.
                this.detectionEventCallbackHandler.DetectError(this.sessionId, ErrorIdMapping.Instance().GetBusinessErrorId(ErrorId.Undefined), msg);
                return;
            }

            // Cancellation is checked again after the read, before anything is changed in the
            // session.
            cancellationToken.ThrowIfCancellationRequested();

            // Guid.Empty means no update id was read, which is the only case that passes to
            // NextFlow.
            if (updateId != Guid.Empty)
            {
                var detectedInstrument = this.detectedInstrumentBuilder.CreatePhoenixPartialInstrument(port, updateId, ChipFamilyId.Aurora);
                // The port's entry is removed before the callback, so the session no longer holds
                // a detected instrument for it when the receiver is notified.
                await this.chipService.RemoveDetectedInstrumentAsync(this.sessionId, port).ConfigureAwait(false);

                // The flag is set before the callback, so a failing callback does not clear it.
                this.InstrumentDetected = true;
                try
                {
                    this.detectionEventCallbackHandler.InstrumentDetected(sessionId, detectedInstrument);
                }
                catch (Exception ex)
                {
                    this.logger?.Error(string.Format(CultureInfo.InvariantCulture, "The callback.InstrumentDetected failed on port: '{0}'", port), ex, nameof(this.ExecuteAsync));
                }
                // Detection ends here even when the callback failed.
                return;
            }

            if (this.NextFlow != null)
            {
                await this.NextFlow.ExecuteAsync(port).ConfigureAwait(false);
            }
        }
    }
}
