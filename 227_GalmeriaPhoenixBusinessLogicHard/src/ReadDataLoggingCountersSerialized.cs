/*
 * Implements IReadDataLoggingCounters without talking to any device. Activation, deactivation and
 * both reset calls complete at once and report success, and the counters come from an XML file
 * loaded by SerializedDataLogging.
 */
namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    using System.Threading.Tasks;
    using System.Xml.Serialization;
    using Galmeria.Phoenix.ApplicationService.LoggingService;

    public class ReadDataLoggingCountersSerialized : IReadDataLoggingCounters, ILoggable
    {
        public ILogging Logging { get; }

        public ReadDataLoggingCountersSerialized(ILogging logging = null)
        {
            this.Logging = logging;
        }

        public Task<bool> Activate(string fittingSessionId, StrictSide side)
        {
            return Task.FromResult(true);
        }

        public Task<bool> Deactivate(string fittingSessionId, StrictSide side)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Every argument except side is ignored. The result is null when no file is found or
        /// loading fails.
        /// </summary>
        public Task<IDataLoggingCounters> GetDataLoggingCounters(string fittingSessionId, StrictSide side, bool conversationConsent)
        {
            return Task.FromResult(SerializedDataLogging.Deserialize(side, this.Logging));
        }

        public Task<bool> ResetCounters(string fittingSessionId, StrictSide side)
        {
            return Task.FromResult(true);
        }

        public Task ResetDataLogging(string fittingSessionId, StrictSide side)
        {
            return Task.CompletedTask;
        }
    }
}
