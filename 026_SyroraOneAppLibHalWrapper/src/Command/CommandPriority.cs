/*
 * Ranks commands; the multi-channel strategy routes each priority to its own queue.
 */
namespace Syrora.OneApp.Lib.Hal.Wrapper.Command;

public enum CommandPriority
{
    Standard,
    High,
    Immediate,
}
