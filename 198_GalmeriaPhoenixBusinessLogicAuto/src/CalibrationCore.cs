/*
 * Builds a coupler tube-calibration signal for one side from calibration spectra kept in the
 * session's temporary binaural data. GetTemporaryAutoFitGraphData supplies the stored
 * AutoFitGraphData, or stores a new one. GetTubeCalibration picks that side's output spectrum and
 * subtracts the input spectrum when there is one. It wraps the result as a post-gain mic signal in
 * DbFsPc for the coupler environment. Each stage is written to the sensor log only when that
 * sensor category is enabled.
 */
using System.Linq;
using Galmeria.Phoenix.ApplicationService.LoggingService;
using Galmeria.Phoenix.BusinessLogic;
using Galmeria.Phoenix.Composition;

namespace Galmeria.Phoenix.BusinessLogic.AutoFitEngine;

[Export(typeof(ICalibrationCore), IsSingleton = true)]
internal class CalibrationCore : ICalibrationCore, ILoggable
{
    /// <summary>
    /// Sensor category checked before every sensor write, and also used as the prefix of each
    /// sensor message.
    /// </summary>
    private const string AutoFitEngineImplementation = "AutoFitEngineImplementation";

    [ImportingConstructor]
    public CalibrationCore([Instance(IsOptional = true)] ILogging<CalibrationCore>? logging = null)
    {
        // The logger is optional, so Logging stays null when the container supplies none.
        this.Logging = logging;
    }

    public ILogging Logging { get; private set; }

    /// <summary>
    /// Returns null when the session has no tube calibration list, or when the list has no
    /// non-empty output spectrum for this side; otherwise the result is the output spectrum, minus
    /// the input spectrum when one exists.
    /// </summary>
    public AcousticalSignal? GetTubeCalibration(SessionData sessionData, StrictSide side)
    {
        var tubeCalibrations = GetTemporaryAutoFitGraphData(sessionData);
        if (tubeCalibrations?.TubeCalibration == null)
        {
            this.Log().Info("GetTubeCalibration: There is no calibration curve data");
            return null;
        }

        var outputSpectrum = tubeCalibrations.TubeCalibration.FirstOrDefault(s => s.Id.SpectrumType == AutoFitSpectrumType.Output && s.Id.Side == side);
        if (outputSpectrum == null || outputSpectrum.Spectrum.IsEmpty())
        {
            this.Log().Info("GetTubeCalibration: There is no calibration output curve");
            return null;
        }

        if (this.Log().IsSensorEnabled(AutoFitEngineImplementation))
        {
            this.Log().Sensor(outputSpectrum, AutoFitEngineImplementation, $"{AutoFitEngineImplementation} - {nameof(GetTubeCalibration)}: Tube calibration output spectrum from REM system side {side}");
        }

        var inputSpectrum = tubeCalibrations.TubeCalibration.FirstOrDefault(s => s.Id.SpectrumType == AutoFitSpectrumType.Input && s.Id.Side == side);
        // The subtraction below works on this PhaseSpectrum built from Copy() of the output
        // spectrum, not on the spectrum object held in the session data.
        var spectrum = new PhaseSpectrum(outputSpectrum.Spectrum.Copy());
        if (inputSpectrum?.Spectrum != null || outputSpectrum.Spectrum.IsEmpty())
        {
            if (this.Log().IsSensorEnabled(AutoFitEngineImplementation))
            {
                this.Log().Sensor(inputSpectrum, AutoFitEngineImplementation, $"{AutoFitEngineImplementation} - {nameof(GetTubeCalibration)}: Tube calibration input spectrum from REM system side {side}");
            }

            // Output minus input per point, so the returned curve is the tube's response relative
            // to its input.
            spectrum.Subtract(inputSpectrum?.Spectrum);
            if (this.Log().IsSensorEnabled(AutoFitEngineImplementation))
            {
                this.Log().Sensor(spectrum, AutoFitEngineImplementation, $"{AutoFitEngineImplementation} - {nameof(GetTubeCalibration)}: Tube calibration spectrum (output-input) in {outputSpectrum.Spectrum.Frequencies.Length} points side {side}");
            }
        }

        var tubeCalibration = new AcousticalSignal
        {
            Values = spectrum,
            Unit = AcousticalUnit.DbFsPc,
            EnvironmentType = SimulationEnvironmentType.Coupler,
            Name = AcousticalSignalName.PostGainMicSignal,
        };
        if (this.Log().IsSensorEnabled(AutoFitEngineImplementation))
        {
            this.Log().Sensor(tubeCalibration.Values, AutoFitEngineImplementation, $"{AutoFitEngineImplementation} - {nameof(GetTubeCalibration)}:Tube calibration returned spectrum side {side} ");
        }

        return tubeCalibration;
    }

    private static AutoFitGraphData GetTemporaryAutoFitGraphData(SessionData session)
    {
        // Anything missing or not an AutoFitGraphData under this key is replaced by a new instance
        // stored with the session id, so later calls share it. If TemporaryData is null, the new
        // instance is returned without being stored.
        if (session.TemporaryData?.GetBinauralValue("AutoFitGraphData") is not AutoFitGraphData result)
        {
            result = new AutoFitGraphData();
            session.TemporaryData?.SetBinauralValue(result, "AutoFitGraphData", session.SessionId);
        }

        return result;
    }
}
