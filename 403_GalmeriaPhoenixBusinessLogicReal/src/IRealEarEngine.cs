/*
 * Every query takes the instrument configuration and the rationale name. The measured ones also
 * take RealEarData, while the predicted ones take age, setup or angle instead.
 * GetPredictedREUGAdult takes none of these.
 */
namespace Galmeria.Phoenix.BusinessLogic.RealEarEngine;

/// <summary>
/// Real ear engine: gives the measured or predicted real-ear spectra (RECD, REUG and the derived
/// RECDD/REUGD) and the transducer correction for a hearing instrument configuration.
/// </summary>
public interface IRealEarEngine
{
    Spectrum GetRECD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName);

    Spectrum GetPredictedRECD(HipcConfiguration hipcConfiguration, int ageInMonths, GenderId gender, string rationaleName, RECDMeasurementSetup measurementSetup, AcousticOption[] recdMeasurementAcoustics);

    Spectrum GetREUG(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName);

    /// <summary>
    /// Adds the free-field angle. Unlike the RECD queries, no REUG query here takes a gender.
    /// </summary>
    Spectrum GetPredictedREUG(HipcConfiguration hipcConfiguration, int ageInMonths, string rationaleName, FreeFieldAngle freeFieldAngle);

    Spectrum GetPredictedREUGAdult(HipcConfiguration hipcConfiguration, string rationaleName);

    Spectrum GetRECDD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName);

    /// <summary>
    /// Takes exactly the same arguments as GetRECDD above.
    /// </summary>
    Spectrum GetCorrectedRECDD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName);

    Spectrum GetREUGD(HipcConfiguration hipcConfiguration, RealEarData realEarData, int ageInMonths, string rationaleName);

    /// <summary>
    /// The only query here that also takes an Audiometry.
    /// </summary>
    Spectrum GetTransducerCorrection(HipcConfiguration hipcConfiguration, Audiometry audiometry, RealEarData realEarData, int ageInMonths, GenderId gender, string rationaleName);
}
