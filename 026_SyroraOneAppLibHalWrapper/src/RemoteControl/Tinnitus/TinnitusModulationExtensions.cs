/*
 * Translates tinnitus modulation settings between the contract enum used by the app and the legacy
 * remote-control type. ToGattModulationType converts outgoing contract values to the legacy type.
 * FromGattModulationInfo rebuilds a contract TinnitusModulation from an incoming info object. For
 * the five named types the two mappings are inverses of each other.
 */
using Syrora.MpHal.LegacyRemoteControlManager;
using Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;
using TinnitusModulationType = Syrora.MpHal.LegacyRemoteControlManager.TinnitusModulationType;

namespace Syrora.OneApp.Lib.Hal.Wrapper.RemoteControl.Tinnitus;

public static class TinnitusModulationExtensions
{
    /// <summary>
    /// Any contract value outside the five named cases, Undefined included, falls back to
    /// PeriodicMelodyReverse, so it reads back as PeriodicLowBeep.
    /// </summary>
    public static TinnitusModulationType ToGattModulationType(this Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType modulationType)
    {
        return modulationType switch
        {
            Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.ConstantTone => TinnitusModulationType.ConstantTone,
            Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.AlternatingLowToHigh => TinnitusModulationType.AlternatingMelody,
            Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.BandNoise => TinnitusModulationType.BandNoise,
            Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.PeriodicHighBeep => TinnitusModulationType.PeriodicMelody,
            Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.PeriodicLowBeep => TinnitusModulationType.PeriodicMelodyReverse,
            _ => TinnitusModulationType.PeriodicMelodyReverse
        };
    }

    public static Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulation? FromGattModulationInfo(this TinnitusModulationInfo tinnitusModulationInfo)
    {
        if (tinnitusModulationInfo is null)
        {
            return null;
        }

        // A disabled modulation keeps the flag derived from the type but carries the default type
        // value instead of the mapped one.
        if (tinnitusModulationInfo.Enabled is false)
        {
            return new TinnitusModulation(
                tinnitusModulationInfo.TinnitusModulationType is not TinnitusModulationType.BandNoise,
                default);
        }

        // The first argument is true for every legacy type except BandNoise. For example,
        // PeriodicMelody gives true with PeriodicHighBeep, while BandNoise gives false with
        // BandNoise. Unmapped legacy values become Undefined rather than throwing.
        return new TinnitusModulation(
            tinnitusModulationInfo.TinnitusModulationType is not TinnitusModulationType.BandNoise,
            tinnitusModulationInfo.TinnitusModulationType switch {
                TinnitusModulationType.ConstantTone => Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.ConstantTone,
                TinnitusModulationType.AlternatingMelody => Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.AlternatingLowToHigh,
                TinnitusModulationType.BandNoise => Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.BandNoise,
                TinnitusModulationType.PeriodicMelody => Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.PeriodicHighBeep,
                TinnitusModulationType.PeriodicMelodyReverse => Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.PeriodicLowBeep,
                _ => Hal.RemoteControl.Contracts.Tinnitus.TinnitusModulationType.Undefined
            });
    }
}
