/*
 * Declares a compatibility check between two sessions' noise suppression versions that also
 * outputs a common classification.
 */
namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    public interface INoiseSuppressionVersionCompatibilityProvider
    {
        bool AreNoiseSuppressionVersionsCompatible(SessionData sourceSession, SessionData targetSession, out NoiseSuppressionVariantClassification commonClassification);
    }
}
