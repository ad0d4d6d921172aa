/*
 * Reads and writes a demo trial period and a demo usage counter for the HI on one side of a
 * connection session. Trial period calls first ask hiStateUtlService whether the period counter is
 * available and return null if not, then read or write through that service. Counter calls first
 * check that the HI on that side is present, then send a generic action to its communication port
 * through genericActionManager. Apart from the default-period argument check, failures are logged
 * and returned as false or null rather than thrown. The instance holds only injected dependencies,
 * so calls share no state.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic.DemoFlex;
using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade.GenericActions;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    [Export(typeof(IDemoFlexService), IsSingleton = true)]
    internal class DemoFlexService : IDemoFlexService, ILoggable
    {
        private readonly IHiStateUtlService hiStateUtlService;
        private readonly IGenericActionManager genericActionManager;

        public ILogging Logging { get; }

        [ImportingConstructor]
        internal DemoFlexService(IHiStateUtlService hiStateUtlService,
            [Instance("ServiceWrapper")] IGenericActionManager genericActionManager,
            ILogging<IHiStateUtlService> logging)
        {
            this.hiStateUtlService = hiStateUtlService;
            this.Logging = logging;
            this.genericActionManager = genericActionManager;
        }

        public async Task<TrialPeriodData> SetTrialPeriodAsync(MediumConnectionSession mediumConnectionSession, StrictSide side, TrialPeriod period)
        {
            // The default (zero) enum value is rejected before any device access, so callers must
            // pass an explicit period.
            if (period == default(TrialPeriod))
            {
                throw new ArgumentException("Setting demo trial period to default is not allowed");
            }

            // A null result therefore means either the counter is unavailable or the write failed,
            // and only the failed write is logged.
            bool isAvailable = await IsTrialPeriodAvailable(mediumConnectionSession, side).ConfigureAwait(false);
            if (!isAvailable)
            {
                return null;
            }

            // The enum value is treated as days and converted to seconds: a value of 30 gives 30 *
            // 24 * 3600 = 2,592,000. The int product fits only up to 24,855 days.
            int trialPeriod = (int)period * 24 * 3600;
            bool result = await hiStateUtlService.SetDemoPeriodCounterAsync(mediumConnectionSession, side, trialPeriod).ConfigureAwait(false);

            TrialPeriodData trialPeriodResult = null;
            if (result)
            {
                // The period and the time of the write are returned only when the service reports
                // success.
                trialPeriodResult = new TrialPeriodData()
                {
                    TrialPeriod = period,
                    ModificationDate = DateTime.Now.ToUniversalTime()
                };   
            }
            else
            {
                Logging.Error($"{nameof(SetTrialPeriodAsync)} failed to set {period} trial period to {side} HI.");
            }
            
            return trialPeriodResult;
        }

        public async Task<int?> GetTrialPeriodAsync(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            bool isAvailable = await IsTrialPeriodAvailable(mediumConnectionSession, side).ConfigureAwait(false);
            if (!isAvailable)
            {
                return null;
            }
            
            return await hiStateUtlService.GetDemoPeriodCounterAsync(mediumConnectionSession, side).ConfigureAwait(false);
        }

        public async Task<bool> IncrementDemoCounter(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            // A HI counts as present when it is either connectable or temporarily unconnectable,
            // and the counter is only attempted in those two states.
            if (!EnsureHiPresent(mediumConnectionSession, side, out InstrumentConnectionState hiConnectionState))
            {
                Logging.Warn($"Cannot increment DemoFlex usage counter at side {side}: HI not present");
                return false;
            }

            string mediumConnectionId = mediumConnectionSession.MediumConnectionId;
            string communicationPort = hiConnectionState.CommunicationPort;

            try
            {
                Logging.Debug($"Incrementing DemoFlex usage counter at side {side}");
                // The action's response is discarded, so success means only that the call finished
                // without throwing.
                await genericActionManager.InvokeActionAsync(mediumConnectionId, communicationPort, new IncrementDemoCounterAction()).ConfigureAwait(false);
                Logging.Debug($"Incrementing DemoFlex usage counter at side {side} - SUCCEEDED");
                return true;
            }
            catch (AggregateException e)
            {
                var innerMessages = string.Join("; ", e.InnerExceptions.Select(e => e.Message));
                Logging.Warn($"Incrementing DemoFlex usage counter at side {side} failed: {innerMessages}");
                return false;
            }
            catch (Exception e)
            {
                Logging.Warn($"Incrementing DemoFlex usage counter at side {side} failed: {e.Message}");
                return false;
            }
        }

        public async Task<int?> GetDemoCounter(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            if (!EnsureHiPresent(mediumConnectionSession, side, out InstrumentConnectionState hiConnectionState))
            {
                Logging.Warn($"Cannot read DemoFlex usage counter at side {side}: HI not present");
                return null;
            }

            string mediumConnectionId = mediumConnectionSession.MediumConnectionId;
            string communicationPort = hiConnectionState.CommunicationPort;

            try
            {
                Logging.Debug($"Reading DemoFlex usage counter at side {side}");
                var actionResponse = await genericActionManager.InvokeActionAsync(mediumConnectionId, communicationPort, new GetDemoCounterAction()).ConfigureAwait(false);
                // The cast assumes the action answers with a GetDemoCounterResponse. Any other
                // type throws InvalidCastException, which the general catch below turns into a
                // null result.
                var userCounter = ((GetDemoCounterResponse)actionResponse).UserCounter;
                Logging.Debug($"Reading DemoFlex usage counter at side {side}: got {userCounter}");
                return userCounter;
            }
            catch (AggregateException e)
            {
                var innerMessages = string.Join("; ", e.InnerExceptions.Select(e => e.Message));
                Logging.Warn($"Reading DemoFlex usage counter at side {side} failed: {innerMessages}");
                return null;
            }
            catch (Exception e)
            {
                Logging.Warn($"Reading DemoFlex usage counter at side {side} failed: {e.Message}");
                return null;
            }
        }

        private bool EnsureHiPresent(MediumConnectionSession mediumConnectionSession, StrictSide side, out InstrumentConnectionState state)
        {
            // The state for the side may be null. The null-conditional access then makes status
            // null, which matches neither comparison, so the method returns false. The null out
            // value is only used by callers after a true result.
            state = mediumConnectionSession.ConnectionState.Value(side);

            var status = state?.ConnectionStatus;
            return status == InstrumentConnectionStatus.PresentConnectable ||
                   status == InstrumentConnectionStatus.PresentTemporarilyUnconnectable;
        }

        private async Task<bool> IsTrialPeriodAvailable(MediumConnectionSession mediumConnectionSession, StrictSide side)
        {
            // Availability comes entirely from hiStateUtlService. Both trial period methods check
            // it before touching the counter.
            return await this.hiStateUtlService.IsDemoPeriodCounterAvailable(mediumConnectionSession, side).ConfigureAwait(false);
        }
    }
}
