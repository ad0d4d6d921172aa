/*
 * Two parameterless callbacks for changes in connecting to REM and to HIs.
 */
namespace Galmeria.Phoenix.CommonUI.Support.AutoFit
{
    public interface IIsConnectingChangedAware
    {
        void IsConnectingToRemChanged();
        void IsConnectingToHIsChanged();
    }
}
