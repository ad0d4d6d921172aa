// Own code: the prescription entry of AidedSpectrumBasedMethod, written from its interface and the class's own helpers.
using System.Linq;
using Galmeria.Phoenix.BusinessLogic.AudiogramProcessingEngine;

namespace Galmeria.Phoenix.BusinessLogic.PrescriptionEngine
{
	internal partial class AidedSpectrumBasedMethod
	{
		/// <summary>
		/// The frequency lowering setting follows the audibility edge: the frequency where the aided speech spectrum
		/// (gain map with the vent compensations, less the corrected RECD) meets the processed hearing loss.
		/// </summary>
		public FrequencyLoweringControl PrescribeFrequencyLoweringConfiguration(IPrescribeContext prescribeContext, ProdRegsUnit gainUnit)
		{
			var instrumentKey = prescribeContext.SideInstrument().InstrumentKey;
			var kp = kneepointLevelsProvider.GetKPLevels(prescribeContext, gainUnit);
			var ventCompensation = ventCompensations.Single(cal => cal.HearingDeviceType == (instrumentKey.HearingDeviceType() ?? "HIPC.HearingDeviceType.HI"))
				.Calculate(prescribeContext, kp, prescribeContext.ClinicalPatient, prescribeContext.InstrumentSelectionData, prescribeContext.Side);

			Spectrum preprocessedSpectrum = audiogramProcessing.GetAC(instrumentKey, prescribeContext.ClinicalPatient, prescribeContext.ProgramSetup.RationaleName, prescribeContext.Side);
			var frequencies = prescribeContext.FittingCenterFrequencies(constantsModel, instrumentKey);
			var recddCorrected = GetCorrectedRECDD(prescribeContext).ToFrequencies(frequencies).Values;
			var gainMap = gainUnit.MatrixDoubleValue("Map");

			var aidedSpeechSpectrum = CalculateAidedSpeechSpectrum(prescribeContext, preprocessedSpectrum, gainMap, gainUnit, ventCompensation.LinearCompensation, ventCompensation.NonLinearCompensation, recddCorrected);
			return GetConfiguration(CalculateAudibilityEdgeFrequency(preprocessedSpectrum, aidedSpeechSpectrum));
		}
	}
}
