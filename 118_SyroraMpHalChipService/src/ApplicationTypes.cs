namespace Syrora.MpHal.ChipService;

/// <summary>
/// Application ids a session is opened with (SessionData.ApplicationId); the fitting program opens its
/// sessions with 1.
/// </summary>
internal enum ApplicationTypes
{
    Fitting = 1,
}
