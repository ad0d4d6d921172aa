using System;

namespace Galmeria.Phoenix;

/// <summary> 
/// Targets for session saving requests.
/// </summary>
[Flags]
public enum SessionSavingRequestTargets
{
    /// <summary>
    /// No targets.
    /// </summary>
    None = 0,

    /// <summary>
    /// Database.
    /// </summary>
    DataBase = 1,

    /// <summary>
    /// HI.
    /// </summary>
    HI = 2,

    // 179's SaveSettingsViewModel: save to the database and to the instruments
    Database = DataBase,
    Instrument = HI,
}
