namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// Why a fitting rationale is limited.
/// </summary>
public enum RationaleLimitation
{
    DisabledBecauseOf90Degree,
    FreeField90Deg,
    None,
    NotSelectableBecauseOfFreeField90Deg,
}
