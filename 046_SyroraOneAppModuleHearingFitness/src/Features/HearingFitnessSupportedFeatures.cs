/*
 * Immutable record of wear-time support and the left and right instrument serial numbers, stored
 * in the repository as one entry.
 */
using Syrora.OneApp.Lib.Storage.Contracts.Database;

namespace Syrora.OneApp.Module.HearingFitness.Core.Features;

public sealed class HearingFitnessSupportedFeatures : IStoreable
{
    public HearingFitnessSupportedFeatures(bool isWearingTimeSupported, string? leftSerialNumber, string? rightSerialNumber)
    {
        IsWearingTimeSupported = isWearingTimeSupported;
        LeftSerialNumber = leftSerialNumber;
        RightSerialNumber = rightSerialNumber;
    }

    Guid IStoreable.Id => Id;

    /// <summary>
    /// Every instance shares this one Id, and the tracker reads it back with GetAsync. A new Guid
    /// value is built on each access.
    /// </summary>
    public static Guid Id => new ("59A4A02A-FD20-4A2C-88A8-D14EFEEA3FEF");

    public bool IsWearingTimeSupported { get; }

    public string? LeftSerialNumber { get; }

    public string? RightSerialNumber { get; }
}
