/*
 * Declares listing a side's REM features and checking one by name and value.
 */
namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine
{
    public interface IRemFeaturesProvider
    {
        AutoFitRemFeature[] GetRemFeatures(SessionData session, StrictSide side);
        bool IsRemFeatureAvailable(string name, string value);
    }
}
