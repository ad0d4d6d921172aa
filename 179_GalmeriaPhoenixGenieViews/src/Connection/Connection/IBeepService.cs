/*
 * Plays beeps on a named communication channel and reports beep capability and beeping state.
 */
namespace Galmeria.Phoenix.GenieViews.Connection.Connection
{
    public interface IBeepService
    {
        void PlayBeep(string communicationChannel, string buttonExtraId);
        bool CanBeep(string communicationChannel);
        bool IsBeeping();
    }
}
