namespace Galmeria.Phoenix.BusinessLogic.TransferSettingsEngine
{
    /// <summary>
    /// The noise-suppression variant class an instrument's configuration falls in.
    /// </summary>
    public interface INoiseSuppressionVariantClassificationProvider
    {
        NoiseSuppressionVariantClassification GetSupportedVariantClassification(SessionData sessionData);
    }
}
