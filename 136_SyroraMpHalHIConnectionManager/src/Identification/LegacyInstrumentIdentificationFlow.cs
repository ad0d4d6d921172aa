/*
 * Tries to identify a legacy instrument on a port by reading its device id map through the chip
 * service. When the map has entries and its five fields convert to unsigned integers, it builds a
 * detected instrument, sets InstrumentDetected and reports it through the callback handler, then
 * stops. An empty or null map, or a FormatException while converting, hands the port to NextFlow
 * instead. A failing callback is logged and does not propagate.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Syrora.MpHal.ChipService;
using Syrora.MpHal.ChipService.ChipCommands;
using Syrora.MpHal.HearingInstrumentCore;
using Syrora.MpHal.LoggingInterface;

namespace Syrora.MpHal.HIConnectionManager.Identification
{
    internal class LegacyInstrumentIdentificationFlow : IInstrumentIdentificationFlow
    {
        private readonly string sessionId;
        private readonly CancellationToken cancellationToken;
        private readonly IDetectionEventCallbackHandler detectionEventCallbackHandler;
        private readonly IChipService chipService;
        private readonly ILogger logger;
        private readonly IDetectedInstrumentBuilder instrumentBuilder;

        public bool InstrumentDetected { get; set; }

        public LegacyInstrumentIdentificationFlow(
            string sessionId,
            CancellationToken cancellationToken,
            IDetectionEventCallbackHandler detectionEventCallbackHandler,
            IChipService chipService,
            ILoggerProvider loggerProvider,
            IDetectedInstrumentBuilder instrumentBuilder)
        {
            this.sessionId = sessionId;
            this.cancellationToken = cancellationToken;
            this.detectionEventCallbackHandler = detectionEventCallbackHandler;
            this.chipService = chipService;
            // A null logger provider leaves the logger null; every log call below is
            // null-conditional.
            this.logger = loggerProvider?.GetLogger(GetType().ToString());
            this.instrumentBuilder = instrumentBuilder;
        }

        public IInstrumentIdentificationFlow NextFlow { get; set; }

        public async Task ExecuteAsync(string port)
        {
            var legacyInstrumentDeviceIdCommand = new ReadLegacyInstrumentDeviceIdChipCommand();
            var response = await this.chipService.ExecuteChipCommandAsync(sessionId, port, legacyInstrumentDeviceIdCommand).ConfigureAwait(false);
            // The chip service returns the executed command object, which is cast back to read the
            // device id it filled in.
            var legacyInstrumentDeviceIdResult = (ReadLegacyInstrumentDeviceIdChipCommand)response;


            var deviceId = legacyInstrumentDeviceIdResult.LegacyInstrumentDeviceId;
            // Cancellation is checked only after the chip command has returned, so a cancel during
            // the read is seen here.
            this.cancellationToken.ThrowIfCancellationRequested();

            if (deviceId != null && deviceId.Any())
            {
                try
                {
                    // Each field is read by key and converted with the invariant culture, so "42"
                    // gives 42; a non-numeric value such as "abc" raises FormatException, which is
                    // caught below, while a missing key or an out-of-range value raises another
                    // exception type that leaves the method.
                    uint isMade = Convert.ToUInt32(deviceId["ManufacturerId"], CultureInfo.InvariantCulture);
                    uint family_b0 = Convert.ToUInt32(deviceId["FamilyB0"], CultureInfo.InvariantCulture);
                    uint family_b1 = Convert.ToUInt32(deviceId["FamilyB1"], CultureInfo.InvariantCulture);
                    uint style = Convert.ToUInt32(deviceId["Style"], CultureInfo.InvariantCulture);
                    uint options = Convert.ToUInt32(deviceId["Options"], CultureInfo.InvariantCulture);

                    // The raw device id map is wrapped read-only and handed over together with the
                    // converted fields.
                    var instrument = this.instrumentBuilder.CreateLegacyInstrument(port, new ReadOnlyDictionary<string, string>(deviceId), isMade, family_b0, family_b1, style, options);
                    // The flag is set before the callback, so it stays true even if the callback
                    // throws.
                    this.InstrumentDetected = true;

                    try
                    {
                        this.detectionEventCallbackHandler.InstrumentDetected(sessionId, instrument);
                    }
                    catch (Exception exception)
                    {
                        this.logger?.Error(string.Format(CultureInfo.InvariantCulture, "The callback.InstrumentDetected failed on port: '{0}'", port), exception, nameof(this.ExecuteAsync));
                    }
                    // Returning here means NextFlow never runs once an instrument has been built,
                    // even when the callback failed.
                    return;
                }
                catch (FormatException ex)
                {
                    // After a conversion failure the method falls through, so the next flow gets a
                    // chance to identify the port.
                    this.logger?.Error(ex.Message, ex, nameof(this.ExecuteAsync));
                }
            }

            // Reached for an empty or null device id map or after a conversion failure.
            if (this.NextFlow != null)
            {
                await this.NextFlow.ExecuteAsync(port).ConfigureAwait(false);
            }
        }
    }
}
