/*
 * Exposes the ear sides that are currently connected, as an array of StrictSide.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface IKnowConnectedSides
{
    StrictSide[] ConnectedSides { get; }
}
