namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

/// <summary>
///     Nimmt die Referenz, der im SessionData - Environment vom FW-Upgrade set. DDU-Paket-Informationen auf.
/// </summary>
public interface ISpokenNotificationFwUpgradeTemporaryDataHandler
{
    /// <summary>
    ///     Schreibt die im SessionData - Environment - vom FW-Updater gesetzten DDU-Package-Informationen in das TemporaryDataStorage.
    /// </summary>
    /// <param name="sessionData">SessionData der Session (Side).</param>
    void StoreCurrentDataInFwUpgradeTemporaryData(SessionData sessionData);
    /// <summary>
    ///     Sollte ein Firmwareupdate fehlschlagen, wird der Vorzustand der DDU-Daten wiederhergestellt.
    /// </summary>
    /// <param name="sessionData"></param>
    void RestoreFwUpgradeTemporaryDataToCurrentData(SessionData sessionData);
    /// <summary>
    ///     Holt die im SessionData - Environment vom FW-Updater vor dem Installieren/Updaten des FW-Pakets abgelegten DDU-Package-Informationen aus dem TemporaryDataStorage.
    /// </summary>
    /// <param name="sessionData">SessionData der Session (Side).</param>
    /// <returns>SpokenNotificationPackages.</returns>
    SpokenNotificationPackages GetLanguagePackageInfoFromFwTemporaryData(SessionData sessionData);
    /// <summary>
    ///     Löscht die im SessionData Environment hinterlegten FW-Update - DDU-Daten (temporäre Daten).
    /// </summary>
    /// <param name="sessionData"></param>
    void RemoveFwUpgradeTemporaryData(SessionData sessionData);
}
