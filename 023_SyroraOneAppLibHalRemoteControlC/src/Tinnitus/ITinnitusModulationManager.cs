using System;
using System.Threading.Tasks;

namespace Syrora.OneApp.Lib.Hal.RemoteControl.Contracts.Tinnitus;

/// <summary>
/// Manager that handles the tinnitus modulation.
/// </summary>
public interface ITinnitusModulationManager
{
    /// <summary>
    /// Gets a stream of tinnitus modulation (off , 1 , 2 , 3 , 4 , 5).
    /// </summary>
    IObservable<TinnitusModulation> ModulationStream { get; }

    /// <summary>
    /// Gets the tinnitus <see cref="TinnitusModulation"/>.
    /// </summary>
    TinnitusModulation CurrentModulation { get; }

    /// <summary>
    /// Sets the tinnitus modulation.
    /// </summary>
    /// <param name="modulation">The modulation.</param>
    /// <returns>A task.</returns>
    Task<bool> SetModulationAsync(TinnitusModulationType modulation);

    /// <summary>
    /// Gets a value indicating whether turning off modulation should be allowed in UI.
    /// </summary>
    /// <returns>A Boolean.</returns>
    bool IsTurningModulationOffSupported();
}

/// <summary>
/// Possible tinnitus modulations.
/// Use the '..ToTinnitusModulationName()' extension method to get HI  name.
/// </summary>
public enum TinnitusModulationType
{
    /// <summary>
    /// Mute/ Off.
    /// </summary>
    Off,

    /// <summary>
    /// Tranquil.
    /// </summary>
    Tranquil,

    /// <summary>
    /// Mild.
    /// </summary>
    Mild,

    /// <summary>
    /// Spirited.
    /// </summary>
    Spirited,

    /// <summary>
    /// Bustling.
    /// </summary>
    Bustling,

    /// <summary>
    /// Ocean.
    /// </summary>
    Ocean,
    Mask = 6,
    MaskWithReducedEffect = 7,
    MusicModulation = 8,
    Pink3Db = 9,
    SoftGongs = 10,
    WhiteNoise = 11,
    ConstantTone = 12,
    AlternatingLowToHigh = 13,
    BandNoise = 14,
    PeriodicHighBeep = 15,
    PeriodicLowBeep = 16,
    Undefined = 17
}
