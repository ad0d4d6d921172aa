namespace Galmeria.Phoenix.GenieViews.Preferences;

/// <summary>
/// Curve types that can exist on a technical graph for the Fitting application
/// </summary>
public enum PrintTechnicalCurveType
{
    /// <summary>
    /// Undefined Curve Type
    /// </summary>
    Undefined = 0,

    /// <summary>
    /// Insertion Gain Simulated
    /// </summary>
    InsertionGainSimulated = 1,

    /// <summary>
    /// Insertion Gain Target Simulated
    /// </summary>
    InsertionGainTargetAndSimulated = 2,

    /// <summary>
    /// 2cc Gain Simulated
    /// </summary>
    Gain2ccSimulated = 3,

    /// <summary>
    /// 2cc Gain Target Simulated
    /// </summary>
    Gain2ccTargetAndSimulated = 4,

    /// <summary>
    /// IEC711 Gain
    /// </summary>
    GainIEC711 = 5,

    /// <summary>
    /// InSitu Output Simulated
    /// </summary>
    OutputInSituSimulated = 6,

    /// <summary>
    /// InSitu Output Target and Simulated
    /// </summary>
    OutputInSituTargetAndSimulated = 7,

    /// <summary>
    /// 2cc Output
    /// </summary>
    Output2cc = 8,

    /// <summary>
    /// IEC711 Output
    /// </summary>
    OutputIEC711 = 9,

    /// <summary>
    /// InSitu Input Output
    /// </summary>
    InputOutputInSitu = 10,

    /// <summary>
    /// 2cc InputOutput
    /// </summary>
    InputOutput2cc = 11,

    /// <summary>
    /// IEC711 InputOutput
    /// </summary>
    InputOutputIEC711 = 12,

    /// <summary>
    /// HEAD Gain Simulated
    /// </summary>
    HeadGainSimulated = 13,

    /// <summary>
    /// HEAD Gain Target Simulated
    /// </summary>
    HeadGainTargetAndSimulated = 14,

    /// <summary>
    /// HEAD Output Simulated
    /// </summary>
    OutputHeadSimulated = 15,

    /// <summary>
    /// HEAD Output Target Simulated
    /// </summary>
    OutputHeadTargetAndSimulated = 16,

    /// <summary>
    /// HEAD Input Output
    /// </summary>
    InputOutputHead = 17,

    /// <summary>
    /// SKULL Gain Simulated
    /// </summary>
    GainSkullSimulated = 18,

    /// <summary>
    /// SKULL Gain Target Simulated
    /// </summary>
    GainSkullTargetAndSimulated = 19,

    /// <summary>
    /// SKULL Output Simulated
    /// </summary>
    OutputSkullSimulated = 20,

    /// <summary>
    /// SKULL Output Target Simulated
    /// </summary>
    OutputSkullTargetAndSimulated = 21,

    /// <summary>
    /// SKULL Input Output
    /// </summary>
    InputOutputSkull = 22
}
