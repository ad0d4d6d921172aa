/*
 * Works out a group's battery type from each instrument's identification data. An instrument
 * counts as rechargeable when its battery type or its battery size matches a fixed string,
 * compared case-insensitively.
 */
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument;
using Syrora.OneApp.Lib.Hal.Session.Contracts.HearingInstrument.HiGroup;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Battery;

public static class BatteryExtensions
{
    /// <summary>
    /// An empty list gives null, while a null list falls through to Disposable, as does a list with
    /// no rechargeable instrument; for example, one rechargeable instrument out of two gives Mixed.
    /// </summary>
    public static BatteryType? GetBatteryType(this InstrumentsGroup instrumentsGroup)
    {
        var hearingInstruments = instrumentsGroup.GetHearingInstruments();
        if (hearingInstruments != null)
        {
            if (hearingInstruments.None())
                return null;

            if (hearingInstruments.All(hi => hi.IsRechargeable()))
                return BatteryType.Rechargeable;

            if (hearingInstruments.Any(hi => hi.IsRechargeable()))
                return BatteryType.Mixed;
        }

        return BatteryType.Disposable;
    }

    public static bool IsRechargeable(this IHearingInstrument hi) => hi.IdentificationData.IsRechargeable();

    public static bool IsRechargeable(this IIdentificationData identificationData)
    {
        return identificationData.BatteryType.Equals("LiIon", StringComparison.OrdinalIgnoreCase) ||
               identificationData.BatterySize.Equals("Size312Plus", StringComparison.OrdinalIgnoreCase);
    }
}
