namespace Galmeria.Phoenix.BusinessLogic;

/// <summary>
/// The loudspeaker angle of a free-field measurement.
/// </summary>
public enum FreeFieldAngle
{
    Angle0,
    Angle45,
    Angle90 = Azimuth90Degrees,
    Azimuth0Degrees = 3,
    Azimuth45Degrees,
    Azimuth90Degrees,
    Deg0,
    Degree0,
    E0Deg,
    F0,
    Forty5,
    FreeField0,
    FreeField0Deg,
    FreeField45Deg,
    FreeField90Degree = Azimuth90Degrees,
    Minus90Degree = 15,
    Ninety,
    None4,
    Plus90Degree,
    Undefined,
    Zero,
    _0,
    FacingForward = Angle0,
}
