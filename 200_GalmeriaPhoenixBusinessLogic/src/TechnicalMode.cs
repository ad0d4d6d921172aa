namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The technical modes an instrument can be put in.
/// </summary>
public enum TechnicalMode
{
    A,
    Activation,
    B,
    Hearingcross,
    HighSound,
    ITC,
    ITE,
    Inactive,
    LowSound,
    N,
    Off,
}
