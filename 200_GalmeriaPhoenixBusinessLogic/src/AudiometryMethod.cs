namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// How an audiogram was measured.
/// </summary>
public enum AudiometryMethod
{
    Abr,
    Assr,
    Automatic,
    Calculated,
    Climbdown,
    Guessing,
    Manual,
    SoundField,
    Unknown,
}
