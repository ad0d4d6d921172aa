/*
 * Exposes the id of the current fitting session as a string.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IProvideFittingSession
    {
        string SessionId { get; }
    }
}
