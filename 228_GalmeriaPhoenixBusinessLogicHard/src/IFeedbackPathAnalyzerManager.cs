using System.Collections.Generic;
using System.Threading.Tasks;
using Galmeria.Phoenix.BusinessLogic.FeedbackPathAnalyzer;

namespace Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade
{
    /// <summary>
    /// Contract for the feedback path analyzer, keyed by session id and port. StartAsync must
    /// precede the queries, and a started session must always be ended with StopAsync, even after
    /// ExecutionTimedOut has been reported. Risk indications are only meaningful for ports returned
    /// by a successful port mapping.
    /// </summary>
    public interface IFeedbackPathAnalyzerManager
    {
        /// <summary>
        /// Starts the FeedbackPathAnalyzer
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="settings"></param>
        /// <param name="callbacks"></param>
        /// <remarks>If the <see cref="IFeedbackPathAnalyzerCallbacks.ExecutionTimedOut"/> callback is called, the session must still be stopped with <see cref="StopAsync(string)"/></remarks>
        Task StartAsync(string sessionId, AnalyzerSettings[] settings, IFeedbackPathAnalyzerCallbacks callbacks);
        /// <summary>
        /// Stops the FeedbackPathAnalyzer
        /// </summary>
        /// <param name="sessionId"></param>
        Task StopAsync(string sessionId);
        /// <summary>
        /// Returns the background noise level for one port
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="port"></param>
        /// <returns>The background noise level in dB</returns>
        Task<double> GetBackgroundNoiseLevelAsync(string sessionId, string port);
        /// <summary>
        /// Returns the feedback risk indications for each port. PORTMAPPING MUST SUCCEED FIRST
        /// </summary>
        /// <param name="sessionId"></param>
        /// <param name="ports">The result of PortMapping</param>
        /// <returns>Dictionary where the keys are the ports and the values are messages indicating the level of risk</returns>
        Task<Dictionary<string, string>> GetFeedbackRiskIndicationAsync(string sessionId, params string[] ports);
    }
}
