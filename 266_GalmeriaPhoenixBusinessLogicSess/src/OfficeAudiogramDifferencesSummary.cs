namespace Galmeria.Phoenix.BusinessLogic.SessionManager;

/// <summary>
/// Each flag indicates differing data in the general data section of the activated, but not applied
/// audiogram and the fitting session.
/// The flag will not be set if a field cannot be mapped (different regulation standards for example).
/// </summary>
[Flags]
public enum OfficeAudiogramDifferencesSummary
{
    None = 0,
    Audiogram = 1,
    Audiometry = 2,
    /// <summary>
    /// Values are powers of two so that differences combine, e.g. Audiogram | ACT = 5.
    /// </summary>
    ACT = 4,
    Act = ACT,
    Spectrums = Audiogram,
    MeasurementDate = 8,
    ActChanged = ACT,
}

public static class OfficeAudiogramDifferencesSummaryExtensions
{
    /// <summary>
    /// ACT alone is not an audiogram change: Audiometry | ACT (6) gives true, ACT (4) gives false.
    /// </summary>
    public static bool HasAudiogramChanged(this OfficeAudiogramDifferencesSummary differences)
    {
        return differences.HasFlag(OfficeAudiogramDifferencesSummary.Audiogram)
            || differences.HasFlag(OfficeAudiogramDifferencesSummary.Audiometry);
    }
}
