namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>Interface defining behavior to block and unblock all user inputs within any view.</summary>
public interface IViewInteractionController
{
    /// <summary>
    /// Blocking and unblocking are separate calls and should be made in pairs.
    /// </summary>
    void BlockInteraction();

    void UnblockInteraction();
}
