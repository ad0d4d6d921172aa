using Galmeria.Phoenix.BusinessLogic.HardwareAbstractionFacade;

namespace Galmeria.Phoenix.BusinessLogic.SpokenNotificationEngine;

/// <summary>
///   Interface in der Schnittstelle
///   - DDU-Pakete im Rahmen der DDU-Verwaltung auszutauschen.
///   - Informationen über die bisher verwendete Sprache und die im DDU-Paket enthaltenen Sprachen zur Prüfung der Runtime-Bedingung abzufragen.
///   - Informationen über die Zusatzinformationen der Sprach-DDU Pakete abzufragen.
///   - Audio-Informationen nach dem DDU-Pakete zu verwenden.
/// </summary>
public interface ISpokenNotificationEngine
{
    /// <summary>
    ///     Referenz zum Handler, der die temporären SN-Daten verwaltet.
    /// </summary>
    ISpokenNotificationFwUpgradeTemporaryDataHandler FwUpgradeTemporaryDataHandler { get; }
    
    /// <summary>
    ///     Liest aus allen neuerungsfähigen originalen Sprach-Paketen die Information der letzten DDU-Installation aus.
    /// </summary>
    /// <param name="session"></param>
    /// <param name="mediumConnectionSession"></param>
    /// <param name="connectedSides">Liste der verbundenen Seiten.</param>
    Task<SpokenNotificationPackages> ReadLanguagePackageInfoAsync(SessionData session, MediumConnectionSession mediumConnectionSession, IEnumerable<StrictSide> connectedSides);

    /// <summary>
    ///     Wenn der Anwender noch nicht auf eine Sprachversion geupdated hat, muss diese Meldung im Event Messages angelegt werden.
    /// </summary>
    /// <param name="sessionData"></param>
    void DiscoverSpokenNotificationConflicts(SessionData sessionData);

    /// <summary>
   ///     Sprach-Paket (DDU) updaten.
   /// </summary>
   /// <param name="sessionData"></param>
   /// <param name="mediumConnectionSession"></param>
   /// <param name="deviceDataUpdateCallbacks"></param>
   /// <param name="side">Seite auf der der Sprach-Paket (DDU) aktualisiert werden soll.</param>
   /// <param name="language">Zu prüfende Sprache aus der Sprach-Paket (DDU) Datei.</param>
   /// <param name="speakerType">Zu prüfender Sprecher-Typ aus der Sprach-Paket (DDU) Datei.</param>
   /// <param name="getPackageInfoFromFwUpgradeTemporaryData">Wenn <c>true</c> wird die DDU-Paket-Informationen vom Engine ENV, im SessionData, weitergegeben, ansonsten liest das Engine-Envirironment die Daten vom DDU-Verzeichnis aus.</param>
    bool UpdateLanguagePackage(SessionData sessionData, MediumConnectionSession mediumConnectionSession, IDeviceDataUpdateCallbacks deviceDataUpdateCallbacks, StrictSide side, string language, string speakerType, bool getPackageInfoFromFwUpgradeTemporaryData = false);

    /// <summary>
    ///     Löscht die im SessionData vom FW-Updater set.Sprach-Paket-Daten
    /// </summary>
    /// <param name="sessionData"></param>
    /// <param name="side"></param>
    void RemoveLanguagePackageInfoFromTemporaryData(SessionData sessionData, StrictSide side);
}
