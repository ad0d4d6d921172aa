/*
 * Lets closing be allowed or disallowed, with the current state read through CanClose.
 */
namespace Galmeria.Phoenix.GenieViews
{
    public interface IAllowClosingOneWindowEntertainmentStep
    {
        bool CanClose { get; }

        void AllowClosing();
        void DisallowClosing();
    }
}
