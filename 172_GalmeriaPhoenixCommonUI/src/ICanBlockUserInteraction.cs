/*
 * Exposes a settable flag that says whether user interaction is currently allowed.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface ICanBlockUserInteraction
    {
        bool IsInteractive { get; set; }
    }
}
