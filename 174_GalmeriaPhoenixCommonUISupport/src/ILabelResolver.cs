/*
 * Pairs an identifier with a method that produces its display label.
 */
namespace Galmeria.Phoenix.CommonUI.Support;

public interface ILabelResolver
{
    string Id { get; }

    string GetLabel();
}
