namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// None is -1, so Left starts at 0 and Both is 2.
/// </summary>
public enum Side
{
    None = -1,
    Left = 0,
    Right = 1,
    Both = 2,

    // 179's program manager: a program on both ears (ProgramConfiguration: neither side is a shadow program)
    Bilateral = Both,

    /// <summary>No side chosen yet (179 ProgramConfigurationViewModel keeps saving disabled while a template that can
    /// take a side has this; None stays "the template takes no side").</summary>
    Uninitialized = -2,
}
