namespace Galmeria.Phoenix.GenieViews.ProgramManager;

/// <summary>
/// Describes kind of program change.
/// </summary>
public enum ProgramChangeKind
{
    /// <summary>
    /// <para>
    /// Default, non-recognized change.
    /// </para>
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// <para>
    /// Rationale change.
    /// </para>
    /// </summary>
    Rationale
}
