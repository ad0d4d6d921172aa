using Syrora.OneApp.Lib.Hal.Session.Contracts.SessionState;

namespace Syrora.OneApp.Lib.Hal.Wfu.Contracts;

public static class SessionStateWfuExtension
{
    private const string UpdateStatusNone = "None";
    private const string UpdateStatusInitial = "Initial";

    private static readonly Version _minimalWfuSupportingHdGenVersion = new Version(5, 3);
    private static readonly Version _minimalWfuSupportingAppVersion = new Version(3, 0);

    /// <summary>
    /// This function determines if left and/or right hearing instruments
    /// achieve minimum firmware requirements for FF update.
    /// </summary>
    /// <param name="sessionState">Providing current session state</param>
    /// <returns>Returns true when the left or the right hearing instrument is updateable.</returns>
    public static bool AreHiUpdateable(this ISessionState sessionState) =>
        sessionState.SelectedHearingInstruments.Left.IsHiUpdateable() ||
        sessionState.SelectedHearingInstruments.Right.IsHiUpdateable();

    /// <summary>
    /// &amp;&amp; binds before ||: updateable when HdGen version is at least 5.3, or primary app
    /// version is at least 3.0. E.g. HdGen 5.2 with app 3.1 qualifies. A null instrument or null
    /// version compares false.
    /// </summary>
    public static bool IsHiUpdateable(this Session.Contracts.HearingInstrument.IHearingInstrument? hi) =>
        hi?.FirmwareData.HdGenerationVersion is not null && hi?.FirmwareData.HdGenerationVersion >=
        _minimalWfuSupportingHdGenVersion ||
        hi?.FirmwareData.PrimaryAppVersion >= _minimalWfuSupportingAppVersion;

    /// <summary>
    /// Any status besides None or Initial, null included, counts as running; a null instrument
    /// never does.
    /// </summary>
    public static bool IsPreviousUpdateRunning(this Session.Contracts.HearingInstrument.IHearingInstrument? hi) =>
        hi is not null && hi.FirmwareData.UpdateStatus is not UpdateStatusNone and not UpdateStatusInitial;
}
