/*
 * Holds the identification values of a HearingAidDevice as init-only properties, each tagged with
 * a data dictionary entry marked Sensitivity.None. They can be set only in an object initializer
 * and stay fixed afterwards.
 */
using Galmeria.DataDriven.Analytics.Base;

namespace Syrora.OneApp.Lib.LogPoints.Core.Features.Connectivity.Models;

/// <summary>
/// What the connected hearing instrument identifies itself as.
/// </summary>
internal sealed partial class HearingAidDevice
{
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Whether the instrument has a companion")]
    public bool IsBinaural { get; init; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Internal instrument brand")]
    public uint Brand { get; init; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Internal instrument model")]
    public uint Model { get; init; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Hardware platform configuration")]
    public uint HardwarePlatformConfiguration { get; init; }

    /// <summary>
    /// Style is the only nullable number: when unset it is null, while unset Brand, Model and
    /// HardwarePlatformConfiguration read as 0.
    /// </summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Instrument style")]
    public uint? Style { get; init; }

    /// <summary>
    /// The string properties are null when the initializer does not set them.
    /// </summary>
    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Audiological style")]
    public string AudiologicalStyle { get; init; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Battery size")]
    public string BatterySize { get; init; }

    [GodzillaDataDictionary(DataSensitivity = Sensitivity.None, ValidFrom = "23H1", Purpose = "Battery type")]
    public string BatteryType { get; init; }
}
