/*
 * Increments the DemoFlex user counter on each requested side at most once per instrument serial
 * number, as recorded through the serials accessor for the session. For each side whose serial is
 * not yet recorded, it asks the DemoFlex service to increment the counter. It records the serial
 * only on success, then reads the counter back and reports that value as a usage event.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.Composition;
// using Galmeria.Phoenix.BusinessLogic.DetectConnectManager.MpMediumCommands;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;
using Galmeria.Phoenix.ApplicationService.UsageLoggingService;
using Galmeria.Phoenix.UsageLogging;

namespace Galmeria.Phoenix.BusinessLogic.DetectConnectManager.Features.Connect
{
    [Export(typeof(IDemoFlexUserCounterUpdater), IsSingleton = true)]
    internal class DemoFlexUserCounterUpdater : IDemoFlexUserCounterUpdater , ILoggable
    {
        /// <summary>
        /// Dependencies are Lazy, so each service is resolved on its first Value access rather than
        /// at construction.
        /// </summary>
        private readonly Lazy<IDemoFlexService> demoFlexService;
        private readonly Lazy<IDemoFlexUserCounterSerialsAccessor> serialsAccessor;
        private readonly Lazy<IApplicationUsageLogging> usageLogging;

        public ILogging Logging { get; private set; }

        [ImportingConstructor]
        public DemoFlexUserCounterUpdater(Lazy<IDemoFlexService> demoFlexService,
            Lazy<IDemoFlexUserCounterSerialsAccessor> serialsAccessor,
            Lazy<IApplicationUsageLogging> usageLogging,
            [Instance(IsOptional = true)] ILogging<DemoFlexUserCounterUpdater> logging = null)
        {
            this.demoFlexService = demoFlexService;
            this.serialsAccessor = serialsAccessor;
            this.usageLogging = usageLogging;
            // The logger is optional and may be null when none is supplied.
            this.Logging = logging;
        }

        public async Task UpdateDemoFlexUserCounters(SessionData sessionData, MediumConnectionSession mediumConnectionSession, StrictSide[] sidesToProcess)
        {
            // Without an instrument selection no side has a serial, so nothing is counted.
            if (sessionData.InstrumentSelection == null)
            {
                return;
            }

            // One performance measurement covers the loop over all sides.
            using (this.Log().CreatePerformanceSensor("DemoFlexUserCounterIncrement", "DemoFlexUserCounterUpdater.UpdateDemoFlexUserCounters"))
            {
                foreach (var side in sidesToProcess)
                {
                    // Null when the side has no selected instrument; it is passed to the accessor
                    // as is.
                    var newSerialNumber = sessionData.InstrumentSelection.Value(side)?.SerialNumber;
                    if (!this.serialsAccessor.Value.HasSerialNumber(sessionData, newSerialNumber))
                    {
                        // On failure the serial is not saved, so a later call retries the
                        // increment for that side.
                        if (await this.demoFlexService.Value.IncrementDemoCounter(mediumConnectionSession, side).ConfigureAwait(false))
                        {
                            this.serialsAccessor.Value.SaveSerialNumber(sessionData, newSerialNumber);

                            // Make sure that we get the freshest value from the instrument. Just incremented might not have been saved or gotten forgotten
                            var value = await this.demoFlexService.Value.GetDemoCounter(mediumConnectionSession, side).ConfigureAwait(false);
                            this.usageLogging.Value.TrackEvent(new DemoUsersCountChangedEvent(value));
                        }
                        else
                        {
                            this.Log().Warn($"Failed to increment DemoFlex user counter for {side} side");
                        }
                    }
                }
            }
        }
    }
}
