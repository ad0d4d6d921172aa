namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The loudspeaker angle of a free-field measurement. Zero, Forty5 and Ninety are the codes 0, 1 and 2 the native
/// rationale API takes for 0, 45 and 90 degrees.
/// </summary>
public enum FreeFieldAngle
{
    Angle0 = Zero,
    Angle45 = Forty5,
    Angle90 = Azimuth90Degrees,
    Azimuth0Degrees = 3,
    Azimuth45Degrees,
    Azimuth90Degrees,
    Deg0,
    Degree0,
    E0Deg,
    F0,
    Forty5 = 1,
    FreeField0 = 11,
    FreeField0Deg,
    FreeField45Deg,
    FreeField90Degree = Azimuth90Degrees,
    Minus90Degree = 15,
    Ninety = 2,
    None4 = 17,
    Plus90Degree,
    Undefined,
    Zero = 0,
    _0 = 21,
    FacingForward = Angle0,
}
