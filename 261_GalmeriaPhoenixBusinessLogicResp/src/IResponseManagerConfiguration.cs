/*
 * Declares the configuration lookups for response handling. It provides frequency lists and the
 * supported response curves, either overall or for one instrument and program template. It also
 * maps a response type to its unit, meta type and environment, and gives per-instrument
 * third-octave band factors.
 */
using System.Collections.Generic;

namespace Galmeria.Phoenix.BusinessLogic.ResponseManager
{
    internal interface IResponseManagerConfiguration
    {
        IReadOnlyList<double> DefaultFrequencies { get; }
        IReadOnlyList<double> AudiologicalFrequencies { get; }
        SupportedResponseCurves GetSupportedResponseCurves();

        SupportedResponseCurves GetSupportedResponseCurves(HipcConfiguration instrument, string programTemplate);
        /// <summary>
        /// The result is nullable, so callers must handle a combination that has no predefined
        /// level.
        /// </summary>
        double? GetPredefinedLevel(CurveType cT, ResponseMetaType rMT, StimuliType sT, ResponseType rT);
        AcousticalUnit GetAcousticalUnit(ResponseType resType);
        ResponseMetaType GetResponseMetaType(ResponseType resType);
        SimulationEnvironmentType GetSimulationEnvironmentType(ResponseType resType);

        double[] Get3rdOctaveCenterFreq(HipcConfiguration instrumentKey);
        double Get24thOctaveCorrectionFactor(HipcConfiguration instrumentKey);
        double Get3rdOctaveUpperFreqFactor(HipcConfiguration instrumentKey);        
    }
}
