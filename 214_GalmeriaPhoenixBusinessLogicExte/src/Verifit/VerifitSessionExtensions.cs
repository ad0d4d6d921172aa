/*
 * Reads Verifit temporary data stored in a session's temporary data under fixed keys, per side and
 * optionally per program. Each method returns null if the session or its temporary data is null,
 * or if the stored value is not of the expected type.
 */
using Galmeria.Phoenix.BusinessLogic;

namespace Galmeria.Phoenix.BusinessLogic.ExternalMeasurementManager.Verifit
{
    internal static class VerifitSessionExtensions
    {
        internal static VerifitTemporaryData GetTemporaryData(this SessionData data, StrictSide side)
        {
            return data?.TemporaryData?.GetGeneralValue( side, "VerifitTemporaryData") as VerifitTemporaryData;
        }

        internal static VerifitTemporaryProgramData GetTemporaryProgramData(this SessionData data, StrictSide side, ProgramId program)
        {
            return data?.TemporaryData?.GetProgramValue(side, program, "VerifitTemporaryProgramData") as VerifitTemporaryProgramData;
        }
    }
}
