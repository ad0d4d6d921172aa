namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The units audiometric data are given in.
/// </summary>
public enum AudiometryUnit
{
    Dbnhl,
    Graphical,
    HAHL,
    HTL,
    None,
    PureTone,
    UNKNOWN,
    dBHL,
    dBeHL,
    dBnHL,
}
