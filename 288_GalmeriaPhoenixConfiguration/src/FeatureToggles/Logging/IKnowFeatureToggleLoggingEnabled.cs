/*
 * Exposes one read-only flag saying whether feature toggle logging is on.
 */
namespace Galmeria.Phoenix.Configuration.FeatureToggles.Logging
{
    public interface IKnowFeatureToggleLoggingEnabled
    {
        bool IsFeatureToggleLoggingEnabled { get; }
    }
}
