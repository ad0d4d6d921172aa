/*
 * Record pairing a modulation type with whether it may be changed, plus a fixed default.
 */
using Syrora.OneApp.Lib.InternalFramework;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus
{
    [Open]
    public record TinnitusModulation(
        bool IsChangeable,
        TinnitusModulationType ModulationType)
    {
    }

    /// <summary>
    /// Equality also compares runtime type, so this never equals a plain TinnitusModulation(false,
    /// Off).
    /// </summary>
    public sealed record DefaultModulation()
        : TinnitusModulation(IsChangeable: false, ModulationType: TinnitusModulationType.Off);
}
