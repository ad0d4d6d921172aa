namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// enumeration of potential graphs in the fitting application
/// </summary>
public enum GraphType
{
    /// <summary>
    /// Insertion Gain Graph
    /// </summary>
    InsertionGain,

    /// <summary>
    /// SPLogram Graph
    /// </summary>
    SPLogram,

    /// <summary>
    /// Audiological View Graph
    /// </summary>
    AudiologicalView,

    /// <summary>
    /// Insitu Output Graph
    /// </summary>
    InSituOutput,

    /// <summary>
    /// InSitu Input Output
    /// </summary>
    InSituInputOutput,

    /// <summary>
    /// 2cc Gain Graph
    /// </summary>
    CouplerGain,

    /// <summary>
    /// 2cc Output Graph
    /// </summary>
    CouplerOutput,

    /// <summary>
    /// 2cc Input Output
    /// </summary>
    CouplerInputOutput,

    /// <summary>
    /// AutoFit Calibration Output
    /// </summary>
    AutoFitCalibration,

    /// <summary>
    /// AutoFit Unaided Measurement
    /// </summary>
    AutoFitUnaidedMeasurement,

    /// <summary>
    /// Clfs Graph
    /// </summary>
    ClfsGraph,

    /// <summary>
    /// HEAD Gain Graph
    /// </summary>
    HeadGain,

    /// <summary>
    /// FLogram Graph
    /// </summary>
    FLogram,

    /// <summary>
    /// HEAD Output Graph
    /// </summary>
    HeadOutput,

    /// <summary>
    /// HEAD Input Output
    /// </summary>
    HeadInputOutput,

    /// <summary>
    /// Skull Gain Graph
    /// </summary>
    SkullGain,

    /// <summary>
    /// Skull Output Graph
    /// </summary>
    SkullOutput,

    /// <summary>
    /// Skull Input Output
    /// </summary>
    SkullInputOutput,

    /// <summary>
    /// Speechmapping
    /// </summary>
    Speechmapping,
}
