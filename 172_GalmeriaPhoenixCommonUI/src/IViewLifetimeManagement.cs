/*
 * A busy check, close permission for target states, and post-close cleanup for a view.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IViewLifetimeManagement
    {
        void CleanupAfterClosing();
        bool CanClose(string[] statesToEnter);

        bool IsBusy();
    }
}
