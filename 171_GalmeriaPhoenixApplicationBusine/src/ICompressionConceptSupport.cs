namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Interface for getting info compression related concepts.
    /// </summary>
    public interface ICompressionConceptSupport
    {
        /// <summary>
        /// Returns if the given session has Hybrid Compression 1+24
        /// </summary>
        /// <param name="sessionId">the session id of the session to check</param>
        bool IsHybridCompression1And24Supported(string sessionId);
    }
}
