namespace Galmeria.Phoenix.GenieViews.MeasurementModulesPreferences;

/// <summary>
/// Scanning of Module status
/// </summary>
public enum ScanStatus
{
    /// <summary>
    /// Module Scan was not Run
    /// </summary>
    NotRun,

    /// <summary>
    /// Module was in Scanning
    /// </summary>
    Running,

    /// <summary>
    /// Module Scan was found
    /// </summary>
    Found,

    /// <summary>
    /// Module Scan was not found
    /// </summary>
    NotFound
}
