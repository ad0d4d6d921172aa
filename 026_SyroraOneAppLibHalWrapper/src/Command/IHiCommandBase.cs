/*
 * Commands expose a priority, and bundling stays false unless an implementing type overrides it.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

public interface IHiCommandBase
{
    CommandPriority Priority { get; }

    public bool CanBeBundled => false;
}
