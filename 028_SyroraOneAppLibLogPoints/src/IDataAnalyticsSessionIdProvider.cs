using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.LogPoints;

/// <summary>
/// Provide application session id for analytics
/// </summary>
internal interface IDataAnalyticsSessionIdProvider
{
    /// <summary>
    /// Generates and stores a new session id.
    /// </summary>
    /// <returns>Returns the generated session id string</returns>
    Task<string> GetSessionId();

    /// <summary>
    /// Gets previously generated session id
    /// </summary>
    /// <remarks>
    /// If <see cref="GetSessionId"/> has not been called once, this method will throw exception.
    /// </remarks>
    /// <returns>Returns the previously generated session id string</returns>
    Task<string> GetPreviousSessionId();
}
