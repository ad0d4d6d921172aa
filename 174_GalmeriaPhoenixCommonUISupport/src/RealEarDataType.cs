namespace Galmeria.Phoenix.CommonUI.Support;

/// <summary>
/// Two kinds of real ear data.
/// </summary>
public enum RealEarDataType
{
    Recd,
    Reug,

    // 179's RECD/REUG screens' names: the real-ear-to-coupler difference (RECD), the unaided ear's pure response
    // (REUG); aided data, which their represcription cause asks about, is set by none of them
    Aided,
    RealEarToCoupler = Recd,
    Pure = Reug,
}
