/*
 * Reports whether the given side is absent while the opposite side is present and reports a
 * companion, the same condition HearingAidsGroup uses to set a side flag to false.
 */
namespace Syrora.OneApp.Module.PairingFlow.Core.Flow.Context;

using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;
using Syrora.OneApp.Lib.InternalFramework;

public static class HearingAidsGroupExtensions
{
    public static bool IsHearingInstrumentNotPresentAndIsACompanion(this InstrumentsGroup instrumentsGroup, Side side)
    {
        // Any side value other than Left is checked as Right.
        return side switch
        {
            Side.Left => instrumentsGroup.Left is null && instrumentsGroup.Right?.HasCompanion() == true,
            var _ => instrumentsGroup.Right is null && instrumentsGroup.Left?.HasCompanion() == true
        };
    }
}
