/*
 * Loads and saves whole SplashScreenSettings objects along with their progress timestamps.
 */
namespace Galmeria.Phoenix.Application.ApplicationCore
{
    public interface ISplashScreenSettingsStorage
    {
        SplashScreenSettings Load();
        void Save(SplashScreenSettings settings);
    }
}
