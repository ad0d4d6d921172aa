namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

/// <summary>
/// Each implementation covers one case of whether the mould-to-foam-plug constant exists; the
/// engine chooses between them by that flag.
/// </summary>
public interface IRealEarCalculator
{
    /// <summary>
    /// Must differ between registered implementations, because the engine picks one with Single on
    /// this value.
    /// </summary>
    bool MouldToFoamPlugConstantExists { get;}

    /// <summary>
    /// Calculate the RECD from the specified key spectra and acoustics
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="gender">The gender of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>RECD</returns>
    Spectrum GetRECD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName);

    /// <summary>
    /// Calculate the RECD predicted for the specified REM
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="gender">The gender of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <param name="measurementSetup">RECD measurement setup</param>
    /// <param name="measurementAcoustics">The acoustic options used to do the RECD measurement (only necessary when the RECD measurement was done on BTE)</param>
    /// <returns>RECD</returns>
    Spectrum GetPredictedRECD(
        HipcConfiguration hipcConfiguration, 
        int ageInMonths, 
        GenderId gender, 
        string rationaleName, 
        RECDMeasurementSetup measurementSetup = RECDMeasurementSetup.ITEFoamPlug, 
        AcousticOption[] measurementAcoustics = null);

    /// <summary>
    /// Calculate the RECD predicted for the specified REM for adults
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>RECD</returns>
    Spectrum GetPredictedRECDAdult(HipcConfiguration hipcConfiguration, string rationaleName);

    /// <summary>
    /// Calculate the REUG from the specified key spectra and acoustics
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>REUG</returns>
    Spectrum GetREUG(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName);

    /// <summary>
    /// Get free field sound pressure relative to 0° at measurement distance (d0)
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup.</param>
    /// <param name="freeFieldAngle">Free field angle</param>
    /// <returns>REUG</returns>
    Spectrum GetPredictedREUG(HipcConfiguration hipcConfiguration, int ageInMonths, string rationaleName, FreeFieldAngle freeFieldAngle = FreeFieldAngle.Degree0);

    /// <summary>
    /// REUG 45° to 0° correction
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>REUG</returns>
    Spectrum GetREUG45To0DegreeCorrection(HipcConfiguration hipcConfiguration, int ageInMonths, string rationaleName);

    /// <summary>
    /// REUG 90° to 0° correction
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <returns>REUG</returns>
    Spectrum GetREUG90To0DegreeCorrection(HipcConfiguration hipcConfiguration, int ageInMonths);

    /// <summary>
    /// Get free field sound pressure relative to 0° at measurement distance (d0)
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup.</param>
    /// <returns>REUG</returns>
    Spectrum GetPredictedREUGAdult(HipcConfiguration hipcConfiguration, string rationaleName);
    
    /// <summary>
    /// Calculate the RECDD from the specified key spectra and acoustics
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="gender">The gender of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>RECDD</returns>
    Spectrum GetRECDD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName);

    /// <summary>
    /// Calculate the REUGD from the specified key spectra and acoustics
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <param name="rationaleName">Name of the rationale as in RationaleGroup</param>
    /// <returns>REUGD</returns>
    Spectrum GetREUGD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName);

    /// <summary>
    /// Calculate the REUGD shifted from the specified key spectra and acoustics
    /// </summary>
    /// <param name="hipcConfiguration">The HIPC Configuration</param>
    /// <param name="realEarData">Real ear data for the REDD, UG and conversion.</param>
    /// <param name="ageInMonths">The age of the user</param>
    /// <returns>REUGD</returns>
    Spectrum GetREUGDShifted(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths);
}
