using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.Application.BusinessTierFacade
{
    /// <summary>
    /// Returns null when no variant applies to the fitted style of the session.
    /// </summary>
    internal interface INoiseSuppressionVariantSupport
    {
        /// <summary>
        /// Gets the type of noise suppression of the fitted style.
        /// </summary>
        NoiseSuppressionVariant? GetSupportedNoiseSuppressionVariant(string fittingSessionId);
    }
}
