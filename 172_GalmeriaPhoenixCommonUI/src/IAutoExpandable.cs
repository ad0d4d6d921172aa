/*
 * An expandable item that also records whether it starts out expanded.
 */
namespace Galmeria.Phoenix.CommonUI
{
    public interface IAutoExpandable : IExpandable
    {
        bool IsInitiallyExpanded { get; set; }
    }
}
