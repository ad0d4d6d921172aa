/*
 * Rationale numbers 0 to 12; the REM_, SREM_ and NoRationale names are aliases sharing numbers
 * from the first eight.
 */
namespace Galmeria.Phoenix.HardwareAbstraction.ClfsDeviceManager
{
    public enum RationaleId
    {
        Undefined = 0,
        DslAdult = 1,
        DslChild = 2,
        NalNl2 = 3,
        NalNl1 = 4,
        CamfitEq = 5,
        CamfitRest = 6,
        None = 7,
        REM_DSL_ADULT = DslAdult,
        REM_DSL_CHILD = DslChild,
        REM_NAL_NL1 = NalNl1,
        REM_NAL_NL2 = NalNl2,
        SREM_CAM_REST = CamfitRest,
        SREM_CAM_EQ = CamfitEq,
        NoRationale = None,
        /// <summary>
        /// The MPO rationales continue at 8 to 12, after None at 7.
        /// </summary>
        MpoRationale1 = 8,
        MpoRationale2 = 9,
        MpoRationale3 = 10,
        MpoRationale4 = 11,
        MpoRationale5 = 12
    }
}
